/*
 * The Installation phase of a version 3 script, found with a matcher keyed on 'Installation'.
 */
namespace SelraTix.AppDeployToolkit.V3;

public class InstallScript : InstallPhaseFragment
{
    public InstallScript(ITextFragment ps1File) : base(ps1File, new InstallPhaseFragmentMatcher("Installation"))
    {
    }
}
