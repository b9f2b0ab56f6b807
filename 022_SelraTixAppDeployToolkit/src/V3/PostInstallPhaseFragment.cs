/*
 * Base for the phases that run after an install, uninstall or repair. When the matcher finds the
 * section, it attaches prompt, restart-prompt and app-detection command wrappers to it. All three
 * share CommandOrder, and the detection wrapper gets the command name that the subclass passes in.
 * If the section is missing, the three properties stay null.
 */
namespace SelraTix.AppDeployToolkit.V3;

public abstract class PostInstallPhaseFragment : BaseInstallPhaseFragment, IPostInstallPhaseFragment
{
    public PostInstallPhaseFragment(ITextFragment ps1File, IInstallPhaseFragmentMatcher installPhaseFragmentMatcher, string detectionKeyCommand) : base(
        ps1File, installPhaseFragmentMatcher)
    {
        if (InstallPhaseFragment != null)
        {
            ShowInstallPromptCommand = new ShowInstallPromptCommand(InstallPhaseFragment, CommandOrder);
            ShowInstallRestartPromptCommand = new ShowInstallRestartPromptCommand(InstallPhaseFragment, CommandOrder);
            AppDetectionCommand = new AppDetectionCommand(InstallPhaseFragment, detectionKeyCommand, CommandOrder);
        }
    }

    public IShowInstallPromptCommand ShowInstallPromptCommand { get; }

    public IShowInstallRestartPromptCommand ShowInstallRestartPromptCommand { get; }

    public AppDetectionCommand AppDetectionCommand { get; }

    protected static readonly IReadOnlyCollection<string> CommandOrder =
        new List<string>
        {
            "Show-InstallationPrompt",
            "Show-InstallationRestartPrompt"
        }.AsReadOnly();
}
