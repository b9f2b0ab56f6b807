/*
 * Holds the list of upgrade actions, plus one factory method for each of the three removal action
 * kinds.
 */
namespace SelraTix.AppDeployToolkit;

public interface IUpgradeActions
{
    List<IUpgradeAction> Actions { get; set; }

    IRemoveExeUsingCommandLineScript NewRemoveExeUsingCommandLineScript();

    IRemoveMsiUsingProductCodeScript NewRemoveMsiUsingProductCodeScript();

    IRemoveMsiUsingProductNameScript NewRemoveMsiUsingProductNameScript();
}
