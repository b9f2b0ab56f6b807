/*
 * The Pre-Repair phase of a version 3 script, using the shared pre-phase command wrappers.
 */
namespace SelraTix.AppDeployToolkit.V3;

public class PreRepairScript : PreInstallPhaseFragment
{
    public PreRepairScript(ITextFragment ps1File) : base(ps1File, new InstallPhaseFragmentMatcher("Pre-Repair"))
    {
    }
}
