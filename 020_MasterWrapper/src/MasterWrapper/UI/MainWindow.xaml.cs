using System.Linq;
using SelraTix.WinUI.Commons;
using MasterWrapper.UI.Startup;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media.Animation;

namespace MasterWrapper.UI;

/// <summary>
/// The main window: the project title bar and the frame that shows the start page or the project's
/// main menu.
/// </summary>
public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Named elements of the title bar that must stay clickable inside its drag region.
    /// </summary>
    private static readonly string[] ClickableTitleBarElements =
        ["ClickableSnippets", "ClickablePsadtDocs", "ClickableTemplate", "ClickableBlueprints", "ClickableTitleBarButtons", "ClickableProjectName"];

    private bool _closeConfirmed;

    public MainWindow()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.MainWindow;

        TitleBar.DataContext = ViewModelLocator.TitleBar;
        ExtendsContentIntoTitleBar = true;
        SetTitleBar(TitleBar);
        WindowHelpers.ConfigureClickableTitleBarElements(AppWindow.Id, TitleBar,
            ClickableTitleBarElements.Select(name => TitleBar.FindName(name)).OfType<FrameworkElement>());
        AppWindow.ApplyTitleBarActionButtonBackgroundCorrection();
        AppWindow.Closing += AppWindow_Closing;

        // The window is still being provided here, so the start page is shown directly rather than
        // through the navigation service.
        RootFrame.Navigate(typeof(StartupPage), ViewModelLocator.StartupPage, new SuppressNavigationTransitionInfo());
    }

    internal MainWindowViewModel ViewModel { get; }

    /// <summary>
    /// Closing waits for the unsaved-changes prompt; the window closes only when the user saved or
    /// discarded the changes.
    /// </summary>
    private async void AppWindow_Closing(AppWindow sender, AppWindowClosingEventArgs args)
    {
        if (_closeConfirmed)
        {
            return;
        }

        args.Cancel = true;
        if (await ViewModel.CanCloseAsync())
        {
            _closeConfirmed = true;
            Close();
        }
    }
}
