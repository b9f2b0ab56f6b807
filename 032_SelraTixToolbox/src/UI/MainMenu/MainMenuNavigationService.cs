/*
 * Sends each navigation request to the MainMenuPage found in the main window's content, asking the
 * window provider for the window on every call.
 */
using CommunityToolkit.WinUI;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Navigation;

namespace SelraTix.Toolbox.UI.MainMenu;

public class MainMenuNavigationService : INavigationService
{
    private readonly WindowProvider<MainWindow> _windowProvider;
    
    public MainMenuNavigationService(WindowProvider<MainWindow> windowProvider)
    {
        _windowProvider = windowProvider;
    }

    /// <inheritdoc />
    public void Navigate(INavigableViewModel viewModel, NavigationOptions? options = null)
    {
        // The window content must already contain a MainMenuPage, because the FindDescendant
        // result is used without a null check.
        _windowProvider.Provide().Content.FindDescendant<MainMenuPage>().Navigate(viewModel, options);
    }
}
