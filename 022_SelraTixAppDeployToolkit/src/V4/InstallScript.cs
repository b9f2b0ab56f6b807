/*
 * Binds the main body of the Install deployment function, the section opened by assigning the
 * deployment type with no sub-phase prefix.
 */
namespace SelraTix.AppDeployToolkit.V4;
public class InstallScript : InstallPhaseFragment
{
    public InstallScript(ITextFragment ps1File)
        : base(ps1File, new InstallPhaseFragmentMatcher("Install", null))
    {
    }
}
