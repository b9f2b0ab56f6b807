/*
 * Upgrade action settings by product name, with parameters and a continue-on-error flag.
 */
namespace SelraTix.AppDeployToolkit;

public interface IRemoveMsiUsingProductNameScript : IUpgradeAction
{
    string? ProductName { get; set; }

    string? Parameters { get; set; }

    bool ContinueOnError { get; set; }
}
