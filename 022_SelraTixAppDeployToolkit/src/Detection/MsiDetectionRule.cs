/*
 * Settings for detecting an MSI product by product code, with an optional version comparison using
 * an operator.
 */
namespace SelraTix.AppDeployToolkit.Detection;

public class MsiDetectionRule : IAppDetectionRule
{
    public string? ProductCode { get; set; }

    public bool ShouldCheckVersion { get; set; }

    public string? Operator { get; set; }

    public string? ProductVersion { get; set; }
}
