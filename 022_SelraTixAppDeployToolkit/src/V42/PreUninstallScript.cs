/*
 * Reuses the V41 pre-uninstall setup, found through the V42 matcher's Pre-Uninstall declaration.
 */
namespace SelraTix.AppDeployToolkit.V42
{
    internal class PreUninstallScript : V41.PreUninstallScript
    {
        public PreUninstallScript(ITextFragment ps1File)
            : base(ps1File, new InstallPhaseFragmentMatcher("Pre-Uninstall"))
        {
        }
    }
}
