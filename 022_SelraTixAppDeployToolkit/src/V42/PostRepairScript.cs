/*
 * Binds the V42 Post-Repair phase to the V4 post-phase logic and passes it the string
 * Set-ADTRegistryKey.
 */
using SelraTix.AppDeployToolkit.V4;

namespace SelraTix.AppDeployToolkit.V42
{
    internal class PostRepairScript : V4.PostInstallPhaseFragment
    {
        public PostRepairScript(ITextFragment ps1File)
            : base(ps1File, new InstallPhaseFragmentMatcher("Post-Repair"), "Set-ADTRegistryKey")
        {
        }
    }
}
