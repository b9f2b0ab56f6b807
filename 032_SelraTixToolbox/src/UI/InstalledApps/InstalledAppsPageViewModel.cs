using CommunityToolkit.Mvvm.Input;
using SelraTix.AppLibrary;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Navigation;

namespace SelraTix.Toolbox.UI.InstalledApps;

/// <summary>
/// The "Installed apps" page: the installed-apps scan (ViewModels/InstalledApps: uninstall keys,
/// MSI products, MSIX packages, app library matches) with the page's navigation. Opening an app
/// shows its page; closing it returns to the list.
/// </summary>
internal partial class InstalledAppsPageViewModel : SelraTix.Toolbox.ViewModels.InstalledApps, INavigableViewModel
{
    private readonly INavigationService _navigationService;

    public InstalledAppsPageViewModel(
        Windows.Management.Deployment.PackageManager packageManager,
        AppLibrarySearchService appLibrarySearchService,
        IUIDispatcher uiDispatcher,
        INavigationService navigationService)
        : base(packageManager, appLibrarySearchService, uiDispatcher)
    {
        _navigationService = navigationService;
    }

    public string Header => "Installed apps";

    [RelayCommand]
    private void OpenApp(InstalledApp app)
    {
        SelectedApp = app;
        _navigationService.Navigate(app);
    }

    [RelayCommand(CanExecute = nameof(CanCloseSelectedApp))]
    private void CloseSelectedApp()
    {
        _navigationService.Navigate(this);
    }

    private bool CanCloseSelectedApp() => SelectedApp is not null;
}
