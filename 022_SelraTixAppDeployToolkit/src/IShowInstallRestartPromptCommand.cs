/*
 * Restart prompt settings: whether it is shown, whether a countdown runs, and two countdown
 * lengths in seconds.
 */
namespace SelraTix.AppDeployToolkit;

public interface IShowInstallRestartPromptCommand
{
    bool ShowInstallationRestartPrompt { get; set; }

    bool Countdown { get; set; }

    int CountdownNoHideSeconds { get; set; }

    int CountdownSeconds { get; set; }
}
