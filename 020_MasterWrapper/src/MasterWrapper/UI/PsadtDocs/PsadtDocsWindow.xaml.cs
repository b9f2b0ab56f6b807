/*
 * Sets up the docs window: it binds the shared view model, sizes the window relative to the main
 * window, builds a custom title bar and shows the function list first without a transition. After
 * each frame navigation, the search box is enabled only on the function list and the back button
 * only on other pages. Typing in the search box is debounced before the binding pushes the text to
 * the view model, and closing the window stops the pending debounce.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.WinUI;
using SelraTix.WinUI.Commons;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media.Animation;

namespace MasterWrapper.UI.PsadtDocs;

public sealed partial class PsadtDocsWindow
{
    private static readonly Size DefaultWindowSize = new(1000, 620);
    private readonly Microsoft.UI.Dispatching.DispatcherQueueTimer _searchTextBoxTimer;

    public PsadtDocsWindow()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.PsadtDocs;
        // The search box's {Binding} reads the view model from here (a Window has no DataContext).
        MainGrid.DataContext = ViewModel;

        // The timer comes from the current thread's dispatcher queue, so the constructor must run
        // on the UI thread for the debounce callback to touch controls.
        _searchTextBoxTimer = Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread().CreateTimer();

        ExtendsContentIntoTitleBar = true;
        SetTitleBar(TitleBar);

        var appWindow = AppWindow;
        // The main window must already be provided; the null-forgiving operator only assumes the
        // service is registered.
        var mainAppWindow = Ioc.Default.GetService<WindowProvider<MainWindow>>()!.Provide().AppWindow;
        appWindow.MoveAndResizeRelativeTo(mainAppWindow, DefaultWindowSize);
        this.SetWidowTitleAndIcon(WindowTitle, WindowIcon);

        appWindow.SetIcon("Assets/PsadtDocs.ico");
        // The back button and search box must take clicks instead of acting as drag areas of the
        // extended title bar.
        WindowHelpers.ConfigureClickableTitleBarElements(AppWindow.Id, TitleBar, [BackButton, SearchTextBox]);
        // Due to a bug in WinAppSDK/WinUI where the action buttons on the title bar will get a background color.
        // https://github.com/microsoft/microsoft-ui-xaml/issues/9476
        appWindow.ApplyTitleBarActionButtonBackgroundCorrection();

        SearchTextBox.TextChanged += SearchTextBox_TextChanged;
        Closed += PsadtDocsWindow_Closed;

        // The handler is attached before the first Navigate, so the initial page already sets the
        // search and back button states.
        ContentFrame.Navigated += ContentFrame_Navigated;
        ContentFrame.Navigate(typeof(PsadtFunctionsPage), ViewModel, new SuppressNavigationTransitionInfo());

        // Fixes some UI issues where the title bar hasn't drawn correctly until the window is moved or resized.
        (Content as FrameworkElement)!.Loaded += async (_, _) =>
        {
            // Low priority lets pending layout finish before the grid replaces the progress
            // indicator.
            await Task.Run(() => DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low,
                delegate
                {
                    MainGrid.Visibility = Visibility.Visible;
                    UIProgress.Visibility = Visibility.Collapsed;
                }));
        };
    }

    internal PsadtDocsWindowViewModel ViewModel { get; }

    private void PsadtDocsWindow_Closed(object sender, WindowEventArgs args)
    {
        // Stopping here keeps a pending debounce from updating a binding after the window is gone.
        _searchTextBoxTimer.Stop();
    }

    private void ContentFrame_Navigated(object sender, Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
    {
        var isFunctionsPage = ContentFrame.Content is PsadtFunctionsPage;
        SearchTextBox.IsEnabled = isFunctionsPage;
        BackButton.IsEnabled = !isFunctionsPage;
    }

    private void SearchTextBox_TextChanged(object sender, Microsoft.UI.Xaml.Controls.TextChangedEventArgs e)
    {
        // Each keystroke restarts the 0.3 second wait, so typing three letters within that time
        // pushes the text to the source only once.
        _searchTextBoxTimer.Debounce(() => SearchTextBox.GetBindingExpression(Microsoft.UI.Xaml.Controls.TextBox.TextProperty).UpdateSource(), TimeSpan.FromSeconds(0.3));
    }
}
