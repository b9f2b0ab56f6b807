/*
 * Each upgrade action exposes BuildFragment, which takes and returns nothing.
 */
namespace SelraTix.AppDeployToolkit;

public interface IUpgradeAction
{
    void BuildFragment();
}
