/*
 * Hosts the app's main navigation, made of a NavigationView with primary and secondary menu
 * entries, a breadcrumb bar and a frame that shows pages. The selection, invoke and breadcrumb
 * handlers all call Navigate. Navigate rebuilds the breadcrumb trail, maps the view model's type
 * to a page type through PageRegistry, and navigates the frame with the view model as the
 * parameter. The frame's Navigated handler then calls OnNavigatedTo on that parameter. The slide
 * direction comes from comparing a position index with the one stored by the previous navigation.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using SelraTix.Toolbox.UI.InstalledApps;
using SelraTix.Toolbox.UI.Intune;
using SelraTix.Toolbox.UI.PMPC;
using SelraTix.Toolbox.UI.Settings;
using SelraTix.Toolbox.UI.WIM;
using SelraTix.Toolbox.Views.Pages;
using SelraTix.WinUI.Commons.Navigation;

namespace SelraTix.Toolbox.UI.MainMenu;

public partial class MainMenuPage : Page
{
    private readonly ObservableCollection<MainMenuItem> _primaryPages;
    private readonly ObservableCollection<MainMenuItem> _secondaryPages;
    private readonly ObservableCollection<INavigableViewModel> _breadcrumbs;

    /// <summary>
    /// Position of the last navigation in one flat ordering: menu entries first, then breadcrumb
    /// positions after them. It is null until the first navigation, which therefore runs without a
    /// slide transition.
    /// </summary>
    private int? _previousSelectedPageIndex;

    public MainMenuPage()
    {
        InitializeComponent();

        BreadcrumbBar.ItemClicked += BreadcrumbBar_ItemClicked;
        NavView.SelectionChanged += NavView_SelectionChanged;
        NavView.ItemInvoked += NavView_ItemInvoked;

        NavViewFrame.Navigated += NavViewFrame_Navigated;

        _primaryPages = new ObservableCollection<MainMenuItem>
        {
            new(typeof(InstalledAppsPageViewModel), "Installed apps", "/Assets/NavMenu_InstalledApps.png", true, true),
            new(typeof(IntunePageViewModel), "Intune", "/Assets/NavMenu_Intune.png", true, true),
            new(typeof(PMPCPageViewModel), "Patch My PC", "/Assets/NavMenu_PMPC.png", true, true),
            new(typeof(IntuneWinFileConverterPageViewModel), ".intunewin file converter", "/Assets/NavMenu_IntuneConvert.png", true, true),
            new(typeof(WimFileConverterPageViewModel), ".wim file converter", "/Assets/NavMenu_WimConvert.png", true, true)
        };

        _secondaryPages = new ObservableCollection<MainMenuItem>
        {
            new(typeof(SettingsPageViewModel), "Settings", "/Assets/NavMenu_Settings.png", true, true)
        };

        _breadcrumbs = new ObservableCollection<INavigableViewModel>();

        // SelectionChanged is already subscribed above, so this selection goes through Navigate
        // and shows the first primary page.
        NavView.SelectedItem = _primaryPages[0];
    }

    public ObservableCollection<MainMenuItem> PrimaryPages => _primaryPages;

    public ObservableCollection<MainMenuItem> SecondaryPages => _secondaryPages;

    public ObservableCollection<INavigableViewModel> Breadcrumbs => _breadcrumbs;

    public void Navigate(
        INavigableViewModel navigableViewModel,
        NavigationOptions? options = null)
    {
        // A menu item passed in is used directly. Otherwise a menu entry whose Page type equals
        // the view model's runtime type is looked up, so passing a SettingsPageViewModel instance
        // also counts as menu navigation.
        MainMenuItem? navigableMenuItem = null;
        if (navigableViewModel is MainMenuItem)
        {
            navigableMenuItem = navigableViewModel as MainMenuItem;
        }
        else
        {
            navigableMenuItem = PrimaryPages.Concat(SecondaryPages)
                .FirstOrDefault(page => page.Page == navigableViewModel.GetType());
        }

        Type pageType;
        int selectedIndex;
        INavigableViewModel viewModel;

        if (navigableMenuItem is not null)
        {
            // Main Menu navigation
            Breadcrumbs.Clear();
            Breadcrumbs.Add(navigableMenuItem);

            // The PageRegistry indexer throws KeyNotFoundException for any type it doesn't
            // contain.
            pageType = PageRegistry[navigableMenuItem.Page];
            // Index in the combined menu list, for example 5 for Settings.
            selectedIndex = PrimaryPages.Concat(SecondaryPages).Cast<INavigableViewModel>().ToList()
                .IndexOf(navigableMenuItem);
            // The page receives the view model resolved from the Ioc container by type, not the
            // menu item itself.
            viewModel = (INavigableViewModel)CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default
                .GetService(navigableMenuItem.Page)!;
        }
        else
        {
            // Non-main menu navigation
            var index = Breadcrumbs.IndexOf(navigableViewModel);
            // A view model already in the trail means backward navigation. For example, with
            // [Intune, Tenant, Apps, App] and a click on Tenant (index 1), entries 3 and then 2
            // are removed, leaving [Intune, Tenant].
            if (index != -1)
            {
                for (var i = Breadcrumbs.Count - 1; i > index; i--)
                    Breadcrumbs.Remove(Breadcrumbs[i]);
            }
            else
            {
                var currentLastBreadcrumb = Breadcrumbs.LastOrDefault();
                // With ReplaceWhenSamePage set, a view model of the same type as the last
                // breadcrumb takes that crumb's place, so the trail doesn't grow. Otherwise it is
                // appended.
                if (currentLastBreadcrumb is not null && navigableViewModel.GetType() == currentLastBreadcrumb.GetType() && options is not null && options.ReplaceWhenSamePage)
                {
                    Breadcrumbs.Remove(currentLastBreadcrumb);
                    Breadcrumbs.Add(navigableViewModel);
                }
                else
                {
                    Breadcrumbs.Add(navigableViewModel);
                }
            }

            pageType = PageRegistry[navigableViewModel.GetType()];
            // Breadcrumb positions are placed after all six menu entries. [Intune, Tenant] gives
            // Tenant 6 + 1 = 7, while going back to the Intune menu entry gives 1, which is lower
            // and so slides from the left.
            selectedIndex = PrimaryPages.Concat(SecondaryPages).Count() + Breadcrumbs.IndexOf(navigableViewModel);
            viewModel = navigableViewModel;
        }

        if (_previousSelectedPageIndex is null)
        {
            NavViewFrame.Navigate(pageType, viewModel);
        }
        else
        {
            // An equal index, such as replacing the last crumb, also slides from the right.
            if (selectedIndex >= (int)_previousSelectedPageIndex!)
            {
                NavViewFrame.Navigate(pageType, viewModel, new SlideNavigationTransitionInfo { Effect = SlideNavigationTransitionEffect.FromRight });
            }
            else
            {
                NavViewFrame.Navigate(pageType, viewModel, new SlideNavigationTransitionInfo { Effect = SlideNavigationTransitionEffect.FromLeft });
            }
        }

        // Only set the selection when it differs, because setting it fires SelectionChanged, which
        // calls Navigate again.
        if (navigableMenuItem is not null && !ReferenceEquals(NavView.SelectedItem, navigableMenuItem))
        {
            // NB: Only set NavView's SelectedItem when needed (when coming from the BreadcrumbBar) to avoid infinite recursion
            NavView.SelectedItem = navigableMenuItem;
        }

        // Stored after navigating so the next call compares against this position.
        _previousSelectedPageIndex = selectedIndex;
    }

    /// <summary>
    /// Re-invoking the top-level entry that is already selected doesn't change the selection, so
    /// SelectionChanged won't fire. This returns to that entry's root page when the trail is deeper
    /// than one crumb.
    /// </summary>
    private void NavView_ItemInvoked(NavigationView sender, NavigationViewItemInvokedEventArgs args)
    {
        if (Breadcrumbs.Count > 1)
        {
            if (sender.SelectedItem is INavigableViewModel selectedItemViewModel &&
                ReferenceEquals(Breadcrumbs[0], selectedItemViewModel))
            {
                Navigate(selectedItemViewModel);
            }
        }
    }

    /// <summary>
    /// Breadcrumb items are the trail's view models. Clicking a menu item resets the trail, and
    /// clicking a deeper crumb trims everything after it.
    /// </summary>
    private void BreadcrumbBar_ItemClicked(BreadcrumbBar sender, BreadcrumbBarItemClickedEventArgs args)
    {
        // NB: Handle clicks on the BreadcrumbBar
        Navigate((args.Item as INavigableViewModel)!);
    }

    private void NavView_SelectionChanged(NavigationView sender, NavigationViewSelectionChangedEventArgs args)
    {
        // NB: Handle clicks on the NavigationView
        Navigate((args.SelectedItem as INavigableViewModel)!);
    }

    /// <summary>
    /// The frame parameter is the view model passed by Navigate, so it is notified only after its
    /// page is shown.
    /// </summary>
    private void NavViewFrame_Navigated(object sender, NavigationEventArgs e)
    {
        if (e.Parameter is INavigableViewModel navigableViewModel)
        {
            navigableViewModel.OnNavigatedTo();
        }
    }

    /// <summary>
    /// Maps every navigable view model type to its page type, both the menu view models and the
    /// child models such as IntuneApp or PMPCApp. Any type passed to Navigate must appear here.
    /// </summary>
    private static readonly ImmutableDictionary<Type, Type> PageRegistry =
        new Dictionary<Type, Type>
        {
            { typeof(InstalledAppsPageViewModel), typeof(InstalledAppsPage) },
            { typeof(InstalledApp), typeof(InstalledAppPage) },
            { typeof(IntunePageViewModel), typeof(IntunePage) },
            { typeof(SelraTix.Toolbox.UI.Intune.IntuneTenant), typeof(SelraTix.Toolbox.UI.Intune.IntuneTenantPage) },
            { typeof(SelraTix.Toolbox.UI.Intune.IntuneApps), typeof(SelraTix.Toolbox.UI.Intune.IntuneAppsPage) },
            { typeof(SelraTix.Toolbox.UI.Intune.IntuneApp), typeof(SelraTix.Toolbox.UI.Intune.IntuneAppPage) },
            { typeof(SelraTix.Toolbox.UI.PMPC.PMPCPageViewModel), typeof(SelraTix.Toolbox.UI.PMPC.PMPCPage) },
            { typeof(SelraTix.Toolbox.UI.PMPC.PMPCCompany), typeof(SelraTix.Toolbox.UI.PMPC.PMPCCompanyPage) },
            { typeof(SelraTix.Toolbox.UI.PMPC.PMPCApp), typeof(SelraTix.Toolbox.UI.PMPC.PMPCAppPage) },
            { typeof(IntuneWinFileConverterPageViewModel), typeof(IntuneWinFileConverterPage) },
            { typeof(WimFileConverterPageViewModel), typeof(WimFileConverterPage) },
            { typeof(SettingsPageViewModel), typeof(SettingsPage) }
        }.ToImmutableDictionary();
}
