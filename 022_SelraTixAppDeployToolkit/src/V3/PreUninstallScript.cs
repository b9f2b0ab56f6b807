/*
 * The Pre-Uninstallation phase of a version 3 script, using the shared pre-phase command wrappers.
 */
namespace SelraTix.AppDeployToolkit.V3;

public class PreUninstallScript : PreInstallPhaseFragment
{
    public PreUninstallScript(ITextFragment ps1File) : base(ps1File, new InstallPhaseFragmentMatcher("Pre-Uninstallation"))
    {
    }
}
