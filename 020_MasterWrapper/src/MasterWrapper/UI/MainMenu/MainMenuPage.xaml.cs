using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace MasterWrapper.UI.MainMenu;

/// <summary>
/// The project's menu and the frame its pages show in. The view model's SelectedItem decides the
/// page; a page may refuse to be left (TemplatePage), and the selection then goes back to it.
/// </summary>
public sealed partial class MainMenuPage : Page
{
    public MainMenuPage()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.MainMenuPage;
        DataContext = ViewModel;

        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        NavView.ItemInvoked += NavView_ItemInvoked;
        NavViewFrame.Navigated += NavViewFrame_Navigated;
        Loaded += (_, _) => NavigateTo(ViewModel.SelectedItem);
    }

    internal MainMenuPageViewModel ViewModel { get; }

    /// <summary>
    /// The menu id of a page type; General for a type that is not in the menu.
    /// </summary>
    internal static MainMenuPageItemId PageTypeToPageId(Type? pageType) => ViewModelLocator.MainMenuPage.PageTypeToPageId(pageType);

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MainMenuPageViewModel.SelectedItem))
        {
            NavigateTo(ViewModel.SelectedItem);
        }
    }

    private void NavView_ItemInvoked(NavigationView sender, NavigationViewItemInvokedEventArgs args)
    {
        if (args.InvokedItemContainer?.DataContext is not MainMenuPageItem item)
        {
            return;
        }

        if (item.Id == MainMenuPageItemId.GetPro)
        {
            ViewModel.ShowGetProCommand.Execute(null);
        }
        else if (item.PageType is not null)
        {
            ViewModel.Navigate(item.Id);
        }
    }

    private void NavigateTo(MainMenuPageItem? item)
    {
        if (item?.PageType is null || NavViewFrame.Content?.GetType() == item.PageType)
        {
            return;
        }

        // A page that cancels leaving keeps the frame where it is, so the selection follows the
        // frame again.
        if (!NavViewFrame.Navigate(item.PageType))
        {
            ViewModel.Navigate(PageTypeToPageId(NavViewFrame.Content?.GetType()));
        }
    }

    private void NavViewFrame_Navigated(object sender, NavigationEventArgs e)
    {
        NavView.SelectedItem = ViewModel.Items.FirstOrDefault(item => item.PageType == e.SourcePageType);
        NavView.Header = (NavView.SelectedItem as MainMenuPageItem)?.Name;
    }
}
