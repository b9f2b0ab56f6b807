/*
 * Binds the main body of the Repair deployment function, the section opened by assigning the
 * deployment type with no sub-phase prefix.
 */
namespace SelraTix.AppDeployToolkit.V4;
public class RepairScript : InstallPhaseFragment
{
    public RepairScript(ITextFragment ps1File)
        : base(ps1File, new InstallPhaseFragmentMatcher("Repair", null))
    {
    }
}
