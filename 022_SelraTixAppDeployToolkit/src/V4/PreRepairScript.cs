/*
 * Binds the Pre sub-phase of the Repair function. The protected constructor lets a derived type
 * supply its own matcher.
 */
namespace SelraTix.AppDeployToolkit.V4;
public class PreRepairScript : PreInstallPhaseFragment
{
    public PreRepairScript(ITextFragment ps1File)
        : this(ps1File, new InstallPhaseFragmentMatcher("Repair", "Pre"))
    { }

    protected PreRepairScript(ITextFragment ps1File, IInstallPhaseFragmentMatcher installPhaseFragmentMatcher)
        : base(ps1File, installPhaseFragmentMatcher)
    { }
}
