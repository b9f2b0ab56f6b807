/*
 * Provides the V4 script types to the shared upgrade-action handling. The three factory methods
 * create new removal scripts at the parent fragment's depth. TryCreateUpgradeActionFromRegion
 * turns an existing script region into the removal script that matches the region's name, built
 * from that region.
 */
namespace SelraTix.AppDeployToolkit.V4
{
    public class UpgradeActions(CompositeTextFragment source) : AppDeployToolkit.UpgradeActions(source)
    {
        protected override IRemoveMsiUsingProductCodeScript NewRemoveMsiUsingProductCodeScript(
            CompositeTextFragment parentFragment)
        {
            return new RemoveMsiUsingProductCodeScript(parentFragment.Depth);
        }

        protected override IRemoveExeUsingCommandLineScript NewRemoveExeUsingCommandLineScript(
            CompositeTextFragment parentFragment)
        {
            return new RemoveExeUsingCommandLineScript(parentFragment.Depth);
        }

        protected override IRemoveMsiUsingProductNameScript NewRemoveMsiUsingProductNameScript(
            CompositeTextFragment parentFragment)
        {
            return new RemoveMsiUsingProductNameScript(parentFragment.Depth);
        }

        /// <summary>
        /// Region names are compared exactly and case-sensitively. The EXE case uses a literal
        /// name, while the MSI cases use each class's Region value. An unknown region gives null
        /// and false, so the caller can skip it.
        /// </summary>
        protected override bool TryCreateUpgradeActionFromRegion(RegionFragment region, out IUpgradeAction? upgradeAction)
        {
            if (RemoveMsiUsingProductCodeScript.Region.Equals(region.RegionName))
            {
                upgradeAction = new RemoveMsiUsingProductCodeScript(region);
            }
            else if (RemoveMsiUsingProductNameScript.Region.Equals(region.RegionName))
            {
                upgradeAction = new RemoveMsiUsingProductNameScript(region);
            }
            else if ("RemoveEXE_CommandLine".Equals(region.RegionName))
            {
                upgradeAction = new RemoveExeUsingCommandLineScript(region);
            }
            else
            {
                upgradeAction = null;
            }

            return upgradeAction != null;
        }
    }
}
