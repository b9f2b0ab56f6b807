/*
 * Settings for a registry check: key path and value name, detection method, comparison operator,
 * expected value and a 32-bit flag.
 */
namespace SelraTix.AppDeployToolkit.Detection;

public class RegistryDetectionRule : IAppDetectionRule
{
    public string? KeyPath { get; set; }

    public string? ValueName { get; set; }

    public string? DetectionMethod { get; set; }

    public string? Operator { get; set; }

    public string? Value { get; set; }

    public bool Is32bit { get; set; }
}
