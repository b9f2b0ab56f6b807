/*
 * Represents the Uninstallation install phase of a V3 script by giving InstallPhaseFragment a
 * matcher for that phase name.
 */
using SelraTix.AppDeployToolkit.RegularExpressions;

namespace SelraTix.AppDeployToolkit.V3
{
    public class UninstallScript : InstallPhaseFragment
    {
        #region Constructors
        public UninstallScript(ITextFragment ps1File) : base(ps1File, new InstallPhaseFragmentMatcher("Uninstallation"))
        {
        }
        #endregion
    }
}
