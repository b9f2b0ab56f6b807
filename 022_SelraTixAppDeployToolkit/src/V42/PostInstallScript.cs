/*
 * Binds the V42 Post-Install phase to the V4 post-phase logic and passes it the string
 * Set-ADTRegistryKey.
 */
using SelraTix.AppDeployToolkit.V4;

namespace SelraTix.AppDeployToolkit.V42
{
    internal class PostInstallScript : V4.PostInstallPhaseFragment
    {
        public PostInstallScript(ITextFragment ps1File)
            : base(ps1File, new InstallPhaseFragmentMatcher("Post-Install"), "Set-ADTRegistryKey")
        {
        }
    }
}
