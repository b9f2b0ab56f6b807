/*
 * Binds the V42 Uninstall phase, found by its New-Variable -Name Uninstall declaration.
 */
namespace SelraTix.AppDeployToolkit.V42
{
    internal class UninstallScript : InstallPhaseFragment
    {
        public UninstallScript(ITextFragment ps1File)
            : base(ps1File, new InstallPhaseFragmentMatcher("Uninstall"))
        {
        }
    }
}
