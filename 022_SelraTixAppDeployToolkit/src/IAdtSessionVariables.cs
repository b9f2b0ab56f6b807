/*
 * Deployment session values such as deploy mode, logging and reboot switches, and app name,
 * version, vendor and script details. Read loads them from script content, and Write changes the
 * caller's content string in place through its ref parameter.
 */
namespace SelraTix.AppDeployToolkit;

public interface IAdtSessionVariables
{
    string? DeployMode { get; set; }

    bool SuppressRebootPassThru { get; set; }

    bool IsTerminalServerMode { get; set; }

    bool DisableLogging { get; set; }

    string? AppName { get; set; }

    string? AppVersion { get; set; }

    string? AppVendor { get; set; }

    string? AppArchitecture { get; set; }

    string? AppLanguage { get; set; }

    string? AppRevision { get; set; }

    string? AppScriptAuthor { get; set; }

    string? AppScriptDate { get; set; }

    string? DeployAppScriptVersion { get; set; }

    void Read(string content);

    void Write(ref string content);
}
