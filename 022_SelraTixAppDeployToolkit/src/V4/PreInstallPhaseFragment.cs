/*
 * Base for pre-phase sections. It exposes prompt, welcome and progress command wrappers over the
 * section the matcher located, and all three share one ordering list of command names.
 */
using System.Collections.Generic;
namespace SelraTix.AppDeployToolkit.V4;
public abstract class PreInstallPhaseFragment : BaseInstallPhaseFragment, IPreInstallPhaseFragment
{
    protected static readonly IReadOnlyCollection<string> CommandOrder = new List<string>{
        "Show-ADTInstallationPrompt",
        "Show-ADTInstallationWelcome",
        "Show-ADTInstallationProgress"
    }.AsReadOnly();

    public PreInstallPhaseFragment(ITextFragment ps1File, IInstallPhaseFragmentMatcher installPhaseFragmentMatcher)
        : base(ps1File, installPhaseFragmentMatcher)
    {
        // The wrappers are built only when a section was found; otherwise the properties stay
        // null. The protected setters let subclasses replace them.
        if (InstallPhaseFragment is not null)
        {
            ShowInstallPromptCommand = new ShowInstallPromptCommand(InstallPhaseFragment, CommandOrder);
            ShowInstallWelcomeCommand = new ShowInstallWelcomeCommand(InstallPhaseFragment, CommandOrder);
            ShowInstallProgressCommand = new ShowInstallProgressCommand(InstallPhaseFragment, CommandOrder);
        }
    }

    public IShowInstallPromptCommand ShowInstallPromptCommand { get; protected set; }

    public IShowInstallWelcomeCommand ShowInstallWelcomeCommand { get; protected set; }

    public IShowInstallProgressCommand ShowInstallProgressCommand { get; protected set; }
}
