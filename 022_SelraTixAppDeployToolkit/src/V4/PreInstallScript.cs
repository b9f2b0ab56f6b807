/*
 * Binds the Pre sub-phase of the Install function and adds upgrade actions over the same section.
 * The protected constructor accepts a different matcher so derived types can reuse this upgrade
 * handling.
 */
namespace SelraTix.AppDeployToolkit.V4;
public class PreInstallScript : PreInstallPhaseFragment, IPreInstallScript
{
    readonly UpgradeActions _upgradeActions;

    public PreInstallScript(ITextFragment ps1File)
        : this(ps1File, new InstallPhaseFragmentMatcher("Install", "Pre"))
    { }

    protected PreInstallScript(ITextFragment ps1File, IInstallPhaseFragmentMatcher installPhaseFragmentMatcher)
        : base(ps1File, installPhaseFragmentMatcher)
    {
        // When no section was found, _upgradeActions stays null, so Upgrade returns null.
        if (InstallPhaseFragment is not null)
        {
            _upgradeActions = new UpgradeActions(InstallPhaseFragment);
        }
    }

    public IUpgradeActions Upgrade => _upgradeActions;
}
