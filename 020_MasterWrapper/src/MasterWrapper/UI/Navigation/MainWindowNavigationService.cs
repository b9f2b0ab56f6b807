using System;
using System.Collections.Generic;
using SelraTix.WinUI.Commons;
using MasterWrapper.UI.MainMenu;
using MasterWrapper.UI.Startup;
using Microsoft.UI.Xaml.Media.Animation;

namespace MasterWrapper.UI.Navigation;

/// <summary>
/// Shows the page of the given view model in the main window: the start page or the project's main
/// menu. The view model is passed to the page as the navigation parameter.
/// </summary>
internal class MainWindowNavigationService : INavigationService
{
    private static readonly Dictionary<Type, Type> NavigationRegistry = new()
    {
        [typeof(StartupPageViewModel)] = typeof(StartupPage),
        [typeof(MainMenuPageViewModel)] = typeof(MainMenuPage),
    };

    private readonly WindowProvider<MainWindow> _windowProvider;

    public MainWindowNavigationService(WindowProvider<MainWindow> windowProvider)
    {
        _windowProvider = windowProvider;
    }

    public void Navigate(object content)
    {
        if (NavigationRegistry.TryGetValue(content.GetType(), out var pageType))
        {
            var frame = _windowProvider.Provide().RootFrame;
            // Re-opening a project while its menu is shown keeps the page and lets the view model
            // select the first item again.
            if (frame.Content?.GetType() != pageType)
            {
                frame.Navigate(pageType, content, new DrillInNavigationTransitionInfo());
            }
        }
    }
}
