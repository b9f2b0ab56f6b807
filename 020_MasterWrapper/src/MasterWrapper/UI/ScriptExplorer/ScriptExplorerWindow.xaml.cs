using System;
using System.ComponentModel;
using System.Drawing;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.WinUI;
using SelraTix.WinUI.Commons;
using MasterWrapper.UI.ScriptExplorer.QuickActions;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media.Animation;

namespace MasterWrapper.UI.ScriptExplorer;

/// <summary>
/// The Script Explorer: built-in snippets, the user's snippets and quick actions in tabs, searched
/// together from the title bar.
/// </summary>
public sealed partial class ScriptExplorerWindow : Window
{
    private static readonly Size DefaultWindowSize = new(1000, 620);
    private static readonly Type[] TabPages = [typeof(BuiltInSnippetsPage), typeof(UserSnippetsPage), typeof(QuickActionsPage)];
    private readonly Microsoft.UI.Dispatching.DispatcherQueueTimer _searchTextBoxTimer;

    public ScriptExplorerWindow()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.ScriptExplorer;
        _searchTextBoxTimer = Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread().CreateTimer();

        ExtendsContentIntoTitleBar = true;
        SetTitleBar(TitleBar);
        var mainAppWindow = Ioc.Default.GetService<WindowProvider<MainWindow>>()!.Provide().AppWindow;
        AppWindow.MoveAndResizeRelativeTo(mainAppWindow, DefaultWindowSize);
        this.SetWidowTitleAndIcon(WindowTitle, WindowIcon);
        WindowHelpers.ConfigureClickableTitleBarElements(AppWindow.Id, TitleBar, [SearchTextBox]);
        AppWindow.ApplyTitleBarActionButtonBackgroundCorrection();

        TabsBehavior.SelectedIndex = ViewModel.SelectedTab;
        TabsBehavior.RegisterPropertyChangedCallback(Behaviors.SelectorBarSelectedIndexBehavior.SelectedIndexProperty,
            (_, _) => ViewModel.SelectedTab = TabsBehavior.SelectedIndex);
        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        SearchTextBox.TextChanged += SearchTextBox_TextChanged;
        Closed += (_, _) =>
        {
            _searchTextBoxTimer.Stop();
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        };

        ShowTab(ViewModel.SelectedTab);
    }

    internal ScriptExplorerWindowViewModel ViewModel { get; }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ScriptExplorerWindowViewModel.SelectedTab))
        {
            TabsBehavior.SelectedIndex = ViewModel.SelectedTab;
            ShowTab(ViewModel.SelectedTab);
        }
    }

    private void ShowTab(int index)
    {
        var pageType = TabPages[Math.Clamp(index, 0, TabPages.Length - 1)];
        // The quick actions page gets its view model as the parameter, as the quick actions
        // navigation does.
        ContentFrame.Navigate(pageType, pageType == typeof(QuickActionsPage) ? ViewModelLocator.QuickActions : null, new SuppressNavigationTransitionInfo());
    }

    private void SearchTextBox_TextChanged(object sender, Microsoft.UI.Xaml.Controls.TextChangedEventArgs e)
    {
        // The search runs 0.3 seconds after typing stops.
        _searchTextBoxTimer.Debounce(() => ViewModel.SearchText = SearchTextBox.Text, TimeSpan.FromSeconds(0.3));
    }
}
