/*
 * Binds the V42 Repair phase, found by its New-Variable declaration.
 */
namespace SelraTix.AppDeployToolkit.V42
{
    internal class RepairScript : InstallPhaseFragment
    {
        public RepairScript(ITextFragment ps1File)
            : base(ps1File, new InstallPhaseFragmentMatcher("Repair"))
        {
        }
    }
}
