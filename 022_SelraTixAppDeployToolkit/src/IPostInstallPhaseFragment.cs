/*
 * Post-install phase fragment exposing install and restart prompt settings, an optional app
 * detection command and a match flag.
 */
namespace SelraTix.AppDeployToolkit;

public interface IPostInstallPhaseFragment
{
    IShowInstallPromptCommand ShowInstallPromptCommand { get; }

    IShowInstallRestartPromptCommand ShowInstallRestartPromptCommand { get; }

    AppDetectionCommand? AppDetectionCommand { get; }

    public bool IsMatch { get; }
}
