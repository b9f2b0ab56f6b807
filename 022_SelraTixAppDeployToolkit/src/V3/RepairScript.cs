/*
 * Represents the Repair install phase of a V3 script by giving InstallPhaseFragment a matcher for
 * the phase named "Repair".
 */
using SelraTix.AppDeployToolkit.RegularExpressions;

namespace SelraTix.AppDeployToolkit.V3
{
    public class RepairScript : InstallPhaseFragment
    {
        #region Constructors
        public RepairScript(ITextFragment ps1File) : base(ps1File, new InstallPhaseFragmentMatcher("Repair"))
        {
        }
        #endregion
    }
}
