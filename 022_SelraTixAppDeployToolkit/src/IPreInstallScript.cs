/*
 * Pre-install phase fragment that also exposes its upgrade actions.
 */
namespace SelraTix.AppDeployToolkit;

public interface IPreInstallScript : IPreInstallPhaseFragment
{
    IUpgradeActions Upgrade { get; }
}
