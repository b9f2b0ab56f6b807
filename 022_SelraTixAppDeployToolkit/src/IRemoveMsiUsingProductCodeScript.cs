/*
 * Upgrade action settings keyed by MSI product code, with product name, version, parameters and a
 * continue-on-error flag.
 */
namespace SelraTix.AppDeployToolkit;

public interface IRemoveMsiUsingProductCodeScript : IUpgradeAction
{
    string? ProductCode { get; set; }

    string? ProductName { get; set; }

    string? ProductVersion { get; set; }

    string? Parameters { get; set; }

    bool ContinueOnError { get; set; }
}
