/*
 * Holds detection script text with signature-check and 32-bit flags; the script text is left out
 * of JSON serialization.
 */
using System.Text.Json.Serialization;

namespace SelraTix.AppDeployToolkit.Detection;

public class ScriptDetectionRule : IAppDetectionRule
{
    [JsonIgnore]
    public string DetectionScript { get; set; }

    public bool EnforceSignatureCheck { get; set; }

    public bool Is32bit { get; set; }
}
