/*
 * Converts a value between its file text form and domain type T in both directions.
 */
namespace SelraTix.AppDeployToolkit.RegularExpressions;

public interface IValueTransformation<T>
{
    T ToDomain(string? fromFile);

    string ToFile(T fromDomain);
}
