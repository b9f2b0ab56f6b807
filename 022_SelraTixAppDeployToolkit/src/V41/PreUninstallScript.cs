/*
 * The version 4.1 pre-uninstall phase. It reuses the version 4 phase with a matcher for the
 * Uninstall/Pre section, and assigns the 4.1 welcome-command wrapper when that section is found.
 */
using SelraTix.AppDeployToolkit.V4;

namespace SelraTix.AppDeployToolkit.V41;

public class PreUninstallScript : V4.PreUninstallScript
{
    public PreUninstallScript(ITextFragment ps1File) : this(ps1File, new V4.InstallPhaseFragmentMatcher("Uninstall", "Pre"))
    {
    }

    /// <summary>
    /// This protected overload lets subclasses pass a different matcher.
    /// </summary>
    protected PreUninstallScript(ITextFragment ps1File, IInstallPhaseFragmentMatcher installPhaseFragmentMatcher) :
        base(ps1File, installPhaseFragmentMatcher)
    {
        if (InstallPhaseFragment != null)
        {
            ShowInstallWelcomeCommand = new ShowInstallWelcomeCommand(InstallPhaseFragment, CommandOrder);
        }
    }
}
