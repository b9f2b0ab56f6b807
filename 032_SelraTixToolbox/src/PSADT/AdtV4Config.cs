/*
 * Supplies the PSADT version 4 layout, where values sit in a $adtSession = @{ ... } hashtable. In
 * each regex, [\s\S]*? lets the match cross lines from the start of the hashtable to the first
 * matching key, and the value is in group 2.
 */
namespace SelraTix.Toolbox.PSADT;

public class AdtV4Config : IAdtConfig
{
    public string ScriptFileName { get; } = "Invoke-AppDeployToolkit.ps1";

    public string ExeFileName { get; } = "Invoke-AppDeployToolkit.exe";

    public string AppNameRegex { get; } = @"\$adtSession\s*=\s*@\{[\s\S]*?(AppName\s*=\s*'\s*)(.*)(')";

    public string AppVersionRegex { get; } = @"\$adtSession\s*=\s*@\{[\s\S]*?(AppVersion\s*=\s*'\s*)(.*)(')";

    public string AppVendorRegex { get; } = @"\$adtSession\s*=\s*@\{[\s\S]*?(AppVendor\s*=\s*'\s*)(.*)(')";

    public string AppScriptAuthorRegex { get; } = @"\$adtSession\s*=\s*@\{[\s\S]*?(AppScriptAuthor\s*=\s*'\s*)(.*)(')";

    public string AppArchRegex { get; } = @"\$adtSession\s*=\s*@\{[\s\S]*?(AppArch\s*=\s*'\s*)(.*)(')";

    public string RegistryKeyCommand { get; } = "ADTRegistryKey";
}
