using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Graph.Beta.Models;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Navigation;

namespace SelraTix.Toolbox.UI.Intune;

/// <summary>
/// The Win32 apps of an Intune tenant, read page by page (50 apps each) through the tenant's
/// IIntuneDeviceAppManager. The first page loads when the list is first shown; scrolling to the
/// end loads the next one. A filter text searches Intune again.
/// </summary>
internal partial class IntuneApps : ObservableObject, INavigableViewModel
{
    private readonly IntuneTenant _tenant;
    private string? _oDataNextLink;
    private CancellationTokenSource? _filterCancellationTokenSource;

    [ObservableProperty]
    private ObservableCollection<IntuneApp> _apps;

    [ObservableProperty]
    private string? _filterText;

    [ObservableProperty]
    private string? _error;

    [ObservableProperty]
    private ObservableTask? _loader;

    public IntuneApps(IntuneTenant tenant)
    {
        _tenant = tenant;
        _apps = [];
    }

    public string Header => "Apps";

    public void OnNavigatedTo()
    {
        // Loaded once; later visits keep the list until it is refreshed.
        if (Loader is null)
        {
            InitializeApps(FilterText);
        }
    }

    /// <summary>
    /// Reloads the list from its first page; a load still running is cancelled.
    /// </summary>
    public void InitializeApps(string? withFilter)
    {
        Loader?.Cancel();
#pragma warning disable MVVMTK0034
        Loader = new ObservableTask(ct => LoadAppsAsync(() => _tenant.IntuneDeviceAppManager.GetAsync(withFilter, ct), true, ct));
#pragma warning restore MVVMTK0034
    }

    /// <summary>
    /// Appends the next page, if there is one and no load is running.
    /// </summary>
    public void LoadNextApps()
    {
        if (Loader is { IsCompleted: false } || _oDataNextLink.IsEmpty())
        {
            return;
        }

        string nextLink = _oDataNextLink!;
        Loader = new ObservableTask(ct => LoadAppsAsync(() => _tenant.IntuneDeviceAppManager.GetNextAsync(nextLink, ct), false, ct));
    }

    [RelayCommand]
    private void Open()
    {
        _tenant.NavigationService.Navigate(this);
    }

    [RelayCommand]
    private void Close()
    {
        _tenant.NavigationService.Navigate(_tenant);
    }

    [RelayCommand]
    private void Refresh()
    {
        InitializeApps(FilterText);
    }

    partial void OnFilterTextChanged(string? value)
    {
        _ = Filter(value);
    }

    /// <summary>
    /// Searches only once the text has stayed unchanged for 500 ms.
    /// </summary>
    private async Task Filter(string? text)
    {
        _filterCancellationTokenSource?.Cancel();
        _filterCancellationTokenSource = new();

        try
        {
            await Task.Delay(500, _filterCancellationTokenSource.Token);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        InitializeApps(text);
    }

    private async Task LoadAppsAsync(Func<Task<MobileAppCollectionResponse?>> getPage, bool replace, CancellationToken cancellationToken)
    {
        try
        {
            Error = null;
            MobileAppCollectionResponse? response = await getPage();
            cancellationToken.ThrowIfCancellationRequested();

            var batch = new IntuneAppsBatch([], response?.OdataNextLink);
            foreach (Win32LobApp win32LobApp in response?.Value?.OfType<Win32LobApp>() ?? [])
            {
                var app = new IntuneApp(_tenant, win32LobApp);
                await app.Initialize();
                batch.Apps.Add(app);
            }

            cancellationToken.ThrowIfCancellationRequested();

            if (replace)
            {
                Apps = batch.Apps;
            }
            else
            {
                foreach (IntuneApp app in batch.Apps)
                {
                    Apps.Add(app);
                }
            }

            _oDataNextLink = batch.ODataNextLink;
        }
        catch (OperationCanceledException)
        {
            // A newer load replaced this one.
        }
        catch (Exception ex)
        {
            Logger.Error("Failed to load Intune apps.", ex);
            Error = "Failed to load the apps of the tenant. " + ex.Unwrap().Message;
        }
    }
}
