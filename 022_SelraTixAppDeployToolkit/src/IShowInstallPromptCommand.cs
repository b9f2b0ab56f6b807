/*
 * Prompt command settings: whether to show a custom message, and its text.
 */
namespace SelraTix.AppDeployToolkit;

public interface IShowInstallPromptCommand
{
    bool ShowCustomMessage { get; set; }

    string? CustomMessageText { get; set; }
}
