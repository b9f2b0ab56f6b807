/*
 * Base for the phases that run before an install, uninstall or repair. Once the matcher has
 * located the section, it builds wrappers for the prompt, welcome and progress commands in it. The
 * three wrappers share one private command order, and they stay null when the section is absent.
 */
namespace SelraTix.AppDeployToolkit.V3;

public abstract class PreInstallPhaseFragment : BaseInstallPhaseFragment, IPreInstallPhaseFragment
{
    private static readonly IReadOnlyCollection<string> CommandOrder =
        new List<string>
        {
            "Show-InstallationPrompt",
            "Show-InstallationWelcome",
            "Show-InstallationProgress"
        }.AsReadOnly();

    public PreInstallPhaseFragment(ITextFragment ps1File, IInstallPhaseFragmentMatcher installPhaseFragmentMatcher)
        : base(ps1File, installPhaseFragmentMatcher)
    {
        if (InstallPhaseFragment != null)
        {
            ShowInstallPromptCommand = new ShowInstallPromptCommand(InstallPhaseFragment, CommandOrder);
            ShowInstallWelcomeCommand = new ShowInstallWelcomeCommand(InstallPhaseFragment, CommandOrder);
            ShowInstallProgressCommand = new ShowInstallProgressCommand(InstallPhaseFragment, CommandOrder);
        }
    }

    public IShowInstallPromptCommand ShowInstallPromptCommand { get; }

    public IShowInstallWelcomeCommand ShowInstallWelcomeCommand { get; }

    public IShowInstallProgressCommand ShowInstallProgressCommand { get; }
}
