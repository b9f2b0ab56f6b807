/*
 * Reuses the V4 pre-install phase and adds a new welcome command. When the matcher finds the
 * phase, the constructor sets ShowInstallWelcomeCommand to an instance bound to that phase and the
 * pre-install command order.
 */
using SelraTix.AppDeployToolkit.V4;

namespace SelraTix.AppDeployToolkit.V41
{
    public class PreInstallScript : V4.PreInstallScript
    {
        public PreInstallScript(ITextFragment ps1File)
            : this(ps1File, new InstallPhaseFragmentMatcher("Install", "Pre"))
        {
        }

        /// <summary>
        /// The protected constructor lets a subclass pass its own matcher while keeping this setup.
        /// </summary>
        protected PreInstallScript(ITextFragment ps1File, IInstallPhaseFragmentMatcher installPhaseFragmentMatcher) :
            base(ps1File, installPhaseFragmentMatcher)
        {
            // If no phase was matched, no welcome command is created here.
            if (InstallPhaseFragment != null)
            {
                ShowInstallWelcomeCommand = new ShowInstallWelcomeCommand(InstallPhaseFragment,
                    PreInstallPhaseFragment.CommandOrder);
            }
        }
    }
}
