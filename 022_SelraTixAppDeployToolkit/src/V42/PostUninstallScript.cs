/*
 * Binds the V42 Post-Uninstall phase to the V4 post-phase logic and passes it the string
 * Remove-ADTRegistryKey.
 */
using SelraTix.AppDeployToolkit.V4;

namespace SelraTix.AppDeployToolkit.V42
{
    internal class PostUninstallScript : V4.PostInstallPhaseFragment
    {
        public PostUninstallScript(ITextFragment ps1File)
            : base(ps1File, new InstallPhaseFragmentMatcher("Post-Uninstall"), "Remove-ADTRegistryKey")
        {
        }
    }
}
