/*
 * Identity transformation: values pass unchanged between file text and domain in both directions.
 */
namespace SelraTix.AppDeployToolkit.RegularExpressions;

public class StringTransformation : IValueTransformation<string>
{
    public string ToDomain(string? fromFile) => fromFile!;

    public string ToFile(string fromDomain) => fromDomain;
}
