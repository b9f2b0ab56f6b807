/*
 * Supplies the PSADT version 3 layout: the Deploy-Application file names, regexes for
 * [string]$name = '...' assignments with the value in group 2, and the RegistryKey command noun.
 */
namespace SelraTix.Toolbox.PSADT;

public class AdtV3Config : IAdtConfig
{
    public string ScriptFileName { get; } = "Deploy-Application.ps1";

    public string ExeFileName { get; } = "Deploy-Application.exe";

    public string AppNameRegex { get; } = @"(\[string\]\$appName\s*=\s*'\s*)(.*)(')";

    public string AppVersionRegex { get; } = @"(\[string\]\$appVersion\s*=\s*'\s*)(.*)(')";

    public string AppVendorRegex { get; } = @"(\[string\]\$appVendor\s*=\s*'\s*)(.*)(')";

    public string AppScriptAuthorRegex { get; } = @"(\[string\]\$appScriptAuthor\s*=\s*'\s*)(.*)(')";

    /// <summary>
    /// The lazy .*? stops at the first closing quote, unlike the greedy patterns above.
    /// </summary>
    public string AppArchRegex { get; } = @"(\[string\]\$appArch\s*=\s*'\s*)(.*?)(')";

    public string RegistryKeyCommand { get; } = "RegistryKey";
}
