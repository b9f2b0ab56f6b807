/*
 * Base for post-phase sections. After the base class locates the section, it wraps that section in
 * accessors for the installation prompt, restart prompt and app-detection commands. All three
 * wrappers share one ordering list of command names.
 */
using System.Collections.Generic;
namespace SelraTix.AppDeployToolkit.V4;
public abstract class PostInstallPhaseFragment : BaseInstallPhaseFragment, IPostInstallPhaseFragment
{
    /// <summary>
    /// Shared command-name list handed to every command wrapper built below.
    /// </summary>
    protected static readonly IReadOnlyCollection<string> CommandOrder = new List<string>{
        "Show-ADTInstallationPrompt",
        "Show-ADTInstallationRestartPrompt"
    }.AsReadOnly();

    public PostInstallPhaseFragment(
        ITextFragment ps1File,
        IInstallPhaseFragmentMatcher installPhaseFragmentMatcher,
        string detectionKeyCommand
        )
        : base(ps1File, installPhaseFragmentMatcher)
    {
        // The wrappers are only built when the matcher found a section; otherwise the properties
        // keep their default null.
        if (InstallPhaseFragment is not null)
        {
            ShowInstallPromptCommand = new ShowInstallPromptCommand(InstallPhaseFragment, CommandOrder);
            ShowInstallRestartPromptCommand = new ShowInstallRestartPromptCommand(InstallPhaseFragment, CommandOrder);
            // detectionKeyCommand is the registry cmdlet name supplied by the concrete subclass.
            AppDetectionCommand = new AppDetectionCommand(InstallPhaseFragment, detectionKeyCommand, CommandOrder);
        }
    }

    public IShowInstallPromptCommand ShowInstallPromptCommand { get; }

    public IShowInstallRestartPromptCommand ShowInstallRestartPromptCommand { get; }

    public AppDetectionCommand AppDetectionCommand { get; }
}
