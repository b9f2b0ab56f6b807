/*
 * Reuses the V41 pre-install setup, found through the V42 matcher's Pre-Install declaration.
 */
namespace SelraTix.AppDeployToolkit.V42
{
    internal class PreInstallScript : V41.PreInstallScript
    {
        public PreInstallScript(ITextFragment ps1File) :
            base(ps1File, new InstallPhaseFragmentMatcher("Pre-Install"))
        {
        }
    }
}
