/*
 * The Pre-Installation phase of a version 3 script, which adds upgrade actions over the located
 * section. Upgrade returns null when that section is not found.
 */
namespace SelraTix.AppDeployToolkit.V3;

public class PreInstallScript : PreInstallPhaseFragment, IPreInstallScript
{
    private readonly UpgradeActions _upgradeActions;

    public PreInstallScript(ITextFragment ps1File) : base(ps1File, new InstallPhaseFragmentMatcher("Pre-Installation"))
    {
        if (InstallPhaseFragment != null)
        {
            _upgradeActions = new UpgradeActions(InstallPhaseFragment);
        }
    }

    public IUpgradeActions Upgrade => _upgradeActions;
}
