/*
 * Names the toolkit generation being targeted, either V3 or V4.
 */
namespace SelraTix.AppDeployToolkit;

public enum AdtVersion
{
    V3,
    V4
}
