/*
 * Pre-install phase fragment exposing prompt, welcome and progress command settings, plus whether
 * the fragment matched.
 */
namespace SelraTix.AppDeployToolkit;

public interface IPreInstallPhaseFragment
{
    IShowInstallPromptCommand ShowInstallPromptCommand { get; }

    IShowInstallWelcomeCommand ShowInstallWelcomeCommand { get; }

    IShowInstallProgressCommand ShowInstallProgressCommand { get; }

    public bool IsMatch { get; }
}
