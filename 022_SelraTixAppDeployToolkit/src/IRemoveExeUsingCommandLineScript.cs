/*
 * Upgrade action settings: uninstall executable path, product name and version, parameters, and
 * whether to continue on error.
 */
namespace SelraTix.AppDeployToolkit;

public interface IRemoveExeUsingCommandLineScript : IUpgradeAction
{
    string? UninstallExePath { get; set; }

    string? ProductName { get; set; }

    string? ProductVersion { get; set; }

    string? Parameters { get; set; }

    bool ContinueOnError { get; set; }
}
