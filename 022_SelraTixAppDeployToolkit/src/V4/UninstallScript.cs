/*
 * Wraps the Uninstall phase of a script, found by a matcher for "Uninstall" with no second
 * qualifier.
 */
namespace SelraTix.AppDeployToolkit.V4
{
    public class UninstallScript : InstallPhaseFragment
    {
        public UninstallScript(ITextFragment ps1File)
            : base(ps1File, new InstallPhaseFragmentMatcher("Uninstall", null))
        {
        }
    }
}
