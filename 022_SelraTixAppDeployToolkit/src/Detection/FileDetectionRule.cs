/*
 * Settings for a file or folder check: path, item name, detection method, comparison operator,
 * expected value and a 32-bit flag.
 */
namespace SelraTix.AppDeployToolkit.Detection;

public class FileDetectionRule : IAppDetectionRule
{
    public string? Path { get; set; }

    public string? FileOrFolder { get; set; }

    public string? DetectionMethod { get; set; }

    public string? Operator { get; set; }

    public string? Value { get; set; }

    public bool Is32bit { get; set; }
}
