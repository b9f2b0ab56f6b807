/*
 * Supplies the V3 versions of the uninstall scripts to the shared UpgradeActions. The New
 * overrides create empty scripts at the parent fragment's depth for building fresh text.
 * TryCreateUpgradeActionFromRegion turns an already parsed region into the matching V3 script,
 * chosen by its region name.
 */
using SelraTix.AppDeployToolkit.V3;

using SelraTix.AppDeployToolkit;

namespace SelraTix.AppDeployToolkit.V3
{
    public class UpgradeActions : SelraTix.AppDeployToolkit.UpgradeActions
    {
        #region Constructors
        public UpgradeActions(CompositeTextFragment fragment) : base(fragment)
        {
        }
        #endregion

        #region Override Methods

        protected override IRemoveMsiUsingProductCodeScript NewRemoveMsiUsingProductCodeScript(CompositeTextFragment parentFragment)
        {
            // The parent's Depth becomes the new script's level; the same holds for the other two
            // factories.
            return new RemoveMsiUsingProductCodeScript(parentFragment.Depth);
        }

        protected override IRemoveExeUsingCommandLineScript NewRemoveExeUsingCommandLineScript(CompositeTextFragment parentFragment)
        {
            return new RemoveExeUsingCommandLineScript(parentFragment.Depth);
        }

        protected override IRemoveMsiUsingProductNameScript NewRemoveMsiUsingProductNameScript(CompositeTextFragment parentFragment)
        {
            return new RemoveMsiUsingProductNameScript(parentFragment.Depth);
        }


        protected override bool TryCreateUpgradeActionFromRegion(RegionFragment region, out IUpgradeAction upgradeAction)
        {
            // Names are matched exactly, against each script's Region and against a literal name
            // for the executable script.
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
                // Any other region name gives a null action and a false result.
                upgradeAction = null;
            }

            return upgradeAction is not null;
        }
        #endregion
    }
}
