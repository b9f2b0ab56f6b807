/*
 * Reuses the V41 pre-repair setup, found through the V42 matcher's Pre-Repair declaration.
 */
namespace SelraTix.AppDeployToolkit.V42
{
    internal class PreRepairScript : V41.PreRepairScript
    {
        public PreRepairScript(ITextFragment ps1File) :
            base(ps1File, new InstallPhaseFragmentMatcher("Pre-Repair"))
        {
        }
    }
}
