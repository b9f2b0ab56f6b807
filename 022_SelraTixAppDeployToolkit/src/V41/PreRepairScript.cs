/*
 * Reuses the V4 pre-repair phase and adds a new welcome command. When the phase is found,
 * ShowInstallWelcomeCommand is bound to it and uses the pre-install command order.
 */
using SelraTix.AppDeployToolkit.V4;

namespace SelraTix.AppDeployToolkit.V41
{
    public class PreRepairScript : V4.PreRepairScript
    {
        public PreRepairScript(ITextFragment ps1File) :
            this(ps1File, new InstallPhaseFragmentMatcher("Repair", "Pre"))
        {
        }

        /// <summary>
        /// A subclass can pass its own matcher through this constructor while keeping this setup.
        /// </summary>
        protected PreRepairScript(ITextFragment ps1File, IInstallPhaseFragmentMatcher installPhaseFragmentMatcher) :
            base(ps1File, installPhaseFragmentMatcher)
        {
            if (InstallPhaseFragment != null)
            {
                ShowInstallWelcomeCommand = new ShowInstallWelcomeCommand(InstallPhaseFragment,
                    PreInstallPhaseFragment.CommandOrder);
            }
        }
    }
}
