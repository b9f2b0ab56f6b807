/*
 * Binds the V42 Install phase, found by its New-Variable -Name Install declaration.
 */
namespace SelraTix.AppDeployToolkit.V42
{
    internal class InstallScript : InstallPhaseFragment
    {
        public InstallScript(ITextFragment ps1File)
            : base(ps1File, new InstallPhaseFragmentMatcher("Install"))
        {
        }
    }
}
