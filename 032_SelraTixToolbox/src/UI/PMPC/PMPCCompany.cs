/*
 * Presents one company's application list and lets the user add packages or new versions, delete
 * entries, and search. Each instance resolves its own app-catalog broker from a new DI scope, and
 * LoadApps uses it to fetch products, which it merges with local drafts under _appsLock. Drafts
 * are inserted first and initialized afterwards; a failure removes them and restores any replaced
 * entry. Filter text changes are debounced into Refresh, which cancels a running Loader before
 * chaining a new load.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Navigation;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using SelraTix.Logging;
using SelraTix.Commons;
using SelraTix.Toolbox.UI.Messages;

namespace SelraTix.Toolbox.UI.PMPC
{
    internal partial class PMPCCompany : ObservableRecipient, INavigableViewModel
    {
        /// <summary>
        /// Each company gets its own service scope, so _appCatBroker is resolved per instance
        /// rather than shared.
        /// </summary>
        private readonly Microsoft.Extensions.DependencyInjection.IServiceScope _serviceScope;
        private readonly pmpc.appcatbroker.sdk.Services.IAppCatBroker _appCatBroker;
        private readonly PMPCTenant _tenant;
        private readonly pmpc.appcatbroker.sdk.Models.CompanyInfo _companyInfo;
        /// <summary>
        /// Guards every structural change to Apps; it is exposed through AppsLock so code outside
        /// this class can synchronize with the same object.
        /// </summary>
        private readonly object _appsLock;

        [ObservableProperty]
        private string _name;
        [ObservableProperty]
        private string _description;
        [ObservableProperty]
        private ObservableTask _loader;
        [ObservableProperty]
        private string _filterText;
        [ObservableProperty]
        private ObservableCollection<PMPCApp> _apps;

        /// <summary>
        /// Pending debounce delay for Filter; null when no delay is waiting.
        /// </summary>
        private CancellationTokenSource? _filterCancellationTokenSource;

        public PMPCCompany(PMPCTenant pmpcTenant, pmpc.appcatbroker.sdk.Models.CompanyInfo companyInfo)
        {
            _serviceScope = Ioc.Default.CreateScope();
            _appCatBroker = _serviceScope.ServiceProvider.GetRequiredService<pmpc.appcatbroker.sdk.Services.IAppCatBroker>();
            _tenant = pmpcTenant;
            _companyInfo = companyInfo;
            _appsLock = new();
            _name = companyInfo.CompanyName;

            // Country comes from the "CustomerObject" metadata entry only when it holds a
            // CustomerModel; otherwise "-" is used.
            string country = companyInfo.Metadata.TryGetValue("CustomerObject", out object? customerObject)
                && customerObject is pmpc.cloud.geolocation.api.CustomerModel customer
                ? customer.Country
                : "-";
            string locationOfDataStorage = companyInfo.Metadata.TryGetValue("RegionName", out object? regionName)
                && regionName is not null
                ? regionName.ToString()!
                : "-";
            string id = companyInfo.CustomerId;

            // With neither metadata entry and CustomerId "42", this yields "Country: - | Location
            // of Data Storage: - | Company ID: 42".
            _description = $"Country: {country} | Location of Data Storage: {locationOfDataStorage} | Company ID: {id}";
            _apps = [];

            // The static lambda captures nothing and forwards to Receive, so the registration does
            // not hold a closure over this instance.
            Messenger.Register<PMPCCompany, AppClosingMessage>(this, static (r, m) => r.Receive(m));
        }

        public pmpc.appcatbroker.sdk.Services.IAppCatBroker AppCatBroker => _appCatBroker;
        public string Header => Name;
        public object AppsLock => _appsLock;
        public PMPCTenant Tenant => _tenant;

        #region Implementation of INavigableViewModel

        /// <summary>
        /// Loads apps lazily on the first navigation only; later navigations keep the existing
        /// Loader and its results.
        /// </summary>
        public void OnNavigatedTo()
        {
            if (Loader == null)
            {
#pragma warning disable MVVMTK0034
                Loader = new ObservableTask(ct => LoadApps(ct));
#pragma warning restore MVVMTK0034
            }
        }

        #endregion

        [RelayCommand]
        private void Open()
            => _tenant.NavigationService.Navigate(this);

        [RelayCommand]
        private void Close()
            => _tenant.NavigationService.Navigate(ViewModelLocator.PMPCPage);

        [RelayCommand]
        private async Task AddPackage()
        {
            // The draft is listed at the top and shown before initialization, so the page is
            // visible while InitializeNew runs.
            Microsoft.Windows.Storage.Pickers.PickFileResult? fileResult = await _tenant.DialogManager.PickFile(".exe", ".msi", ".mst");
            if (fileResult is not null && string.IsNullOrEmpty(fileResult.Path) is false)
            {
                PMPCApp app = new(this, fileResult.Path);

                lock (_appsLock)
                {
                    Apps.Insert(0, app);
                }

                _tenant.NavigationService.Navigate(app);

                try
                {
                    await app.InitializeNew();
                }
                catch (Exception ex)
                {
                    // On failure the draft is removed and the view returns to the company list
                    // before the error dialog appears.
                    lock (_appsLock)
                    {
                        Apps.Remove(app);
                    }

                    _tenant.NavigationService.Navigate(this);

                    await ProcessInitializeNewExceptions(ex);
                }
            }
        }

        [RelayCommand(CanExecute = nameof(CanAddVersion))]
        private async Task AddVersion(PMPCApp app)
        {
            // Remote details are refreshed first; if that sets an error message, the app page is
            // opened to show it and no file is picked.
            await app.InitializeFromRemote();

            if (app.ErrorMessage.IsNotEmpty())
            {
                _tenant.NavigationService.Navigate(app);
                return;
            }

            Microsoft.Windows.Storage.Pickers.PickFileResult? fileResult = await _tenant.DialogManager.PickFile(".exe", ".msi", ".mst");
            if (fileResult is null || string.IsNullOrEmpty(fileResult.Path))
            {
                return;
            }

            // The new draft is built from the existing app, which is kept as its ParentApp and
            // takes its place in the list.
            PMPCApp newApp = new(app, fileResult.Path);

            lock (_appsLock)
            {
                Apps.Remove(app);
                Apps.Insert(0, newApp);
            }

            _tenant.NavigationService.Navigate(newApp, new NavigationOptions() { ReplaceWhenSamePage = true });

            try
            {
                await newApp.InitializeNew();
            }
            catch (Exception ex)
            {
                // Restores the original app at the slot that matches its LastModified value, so
                // the list stays newest-first.
                lock (_appsLock)
                {
                    Apps.Remove(newApp);
                    int position = CalculateAppInsertPosition(app);
                    Apps.Insert(position, app);
                }

                _tenant.NavigationService.Navigate(this);

                await ProcessInitializeNewExceptions(ex);
            }
        }

        private bool CanAddVersion(PMPCApp app)
            => app.IsProcessed;

        [RelayCommand(CanExecute = nameof(CanDeleteApp))]
        private async Task DeleteApp(PMPCApp app)
        {
            // Deletion only affects this list and happens only after the primary button is chosen.
            Microsoft.UI.Xaml.Controls.ContentDialogResult result = await _tenant.DialogManager.ShowDialogAsync(
                "Confirm application deletion",
                "Are you sure you want to delete this application from the SelraTix Toolbox? This action will not delete the app from Patch My PC.",
                "Yes",
                "No");

            if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            {
                lock (_appsLock)
                {
                    Apps.Remove(app);

                    // Insert the app back if it is a version
                    if (app.ParentApp is not null)
                    {
                        // Removing a version draft brings its parent back to its date-ordered
                        // position.
                        int position = CalculateAppInsertPosition(app.ParentApp);
                        Apps.Insert(position, app.ParentApp);
                    }
                }

                _tenant.NavigationService.Navigate(this);
            }
        }

        private bool CanDeleteApp(PMPCApp app)
            => app.IsEditable;

        [RelayCommand]
        private void Refresh(string? withText)
        {
            // While a load is running, it is cancelled and the new load is chained as a
            // continuation of Loader.Task on the current synchronization context. The continuation
            // runs whether that task completed, faulted or was cancelled, so two loads do not
            // replace Apps at the same time.
            if (Loader is not null && Loader.IsCompleted is false)
            {
                Loader.Cancel();

#pragma warning disable MVVMTK0034
                Loader = new ObservableTask(
                    ct => Loader.Task.ContinueWith(
                        task => LoadApps(ct, withText),
                        TaskScheduler.FromCurrentSynchronizationContext()).Unwrap());
#pragma warning restore MVVMTK0034
            }
            else
            {
#pragma warning disable MVVMTK0034
                Loader = new ObservableTask(ct => LoadApps(ct, withText));
#pragma warning restore MVVMTK0034
            }
        }

        /// <summary>
        /// Debounces filter input. Each call cancels the previous delay, whose catch returns early,
        /// so typing "a" then "ab" within 500 ms refreshes only with "ab", 500 ms after the last
        /// change.
        /// </summary>
        private async Task Filter(string? text)
        {
            _filterCancellationTokenSource?.Cancel();
            _filterCancellationTokenSource = new();

            try
            {
                await Task.Delay(500, _filterCancellationTokenSource.Token);
            }
            catch
            {
                return;
            }

            // Cleared once the delay has elapsed, so the next call has nothing left to cancel.
            _filterCancellationTokenSource = null;

            Refresh(text);
        }

        private async Task LoadApps(CancellationToken cancellationToken, string? withText = null)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Sets this company as the broker's selection only if none is selected yet, before
                // searching.
                var selectedCompany = AppCatBroker.GetSelectedCompany();
                if (selectedCompany is null)
                {
                    await AppCatBroker.SetSelectedCompanyAsync(_companyInfo).ThrowOnError();
                }

                cancellationToken.ThrowIfCancellationRequested();

                var request = new pmpc.appcatbroker.client.ProductFilterRequest
                {
                    DisplayNameSearchString = withText,
                    SortField = "LastUpdated",
                    IncludeIconData = true
                };

                var products = await AppCatBroker.SearchApplicationsAsync(request, cancellationToken).ThrowOnError();

                cancellationToken.ThrowIfCancellationRequested();

                lock (_appsLock)
                {
                    // Entries with an Id came from the server and will be replaced. Entries
                    // without one are local drafts and survive the reload.
                    List<PMPCApp> remoteApps = new(), drafts = new();
                    foreach (var app in Apps)
                    {
                        if (app.Id is not null)
                        {
                            remoteApps.Add(app);
                        }
                        else
                        {
                            drafts.Add(app);
                        }
                    }

                    List<PMPCApp> newApps = new();
                    foreach (var product in products.Value.Products)
                    {
                        var remoteApp = LoadApp(product);
                        // A product whose Id matches a draft's parent is not listed separately.
                        // The draft stays in the list and its ParentApp is updated to the fresh
                        // object. For example, Apps [draft D with parent Id 7, R7, R9] and
                        // products 7, 9, 11 become [D, new 9, new 11], with D.ParentApp set to the
                        // new 7.
                        var draft = drafts.FirstOrDefault(draft => draft.ParentApp is not null && draft.ParentApp.Id == remoteApp.Id);

                        if (draft is not null)
                        {
                            draft.ParentApp = remoteApp;
                        }
                        else
                        {
                            newApps.Add(remoteApp);
                        }
                    }

                    ObservableCollection<PMPCApp> reloadedApps = new();
                    foreach (var draft in drafts)
                    {
                        reloadedApps.Add(draft);
                    }
                    foreach (var app in newApps)
                    {
                        reloadedApps.Add(app);
                    }

                    // Drafts come first, followed by products in the order the search returned
                    // them. The previous server-backed instances are disposed only after Apps
                    // points to the new collection.
                    Apps = reloadedApps;
                    foreach (var app in remoteApps)
                    {
                        app.Dispose();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // do nothing
            }
            catch (PMPCApiException apiException)
            {
                // An API error with code "OPERATION_CANCELLED" is treated like cancellation and
                // ignored; any other API error is logged and rethrown unchanged.
                if (apiException.Error.Code != "OPERATION_CANCELLED")
                {
                    Logger.Error(apiException.Message, apiException);
                    throw;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                // Any other failure is logged with its details, and only a generic message reaches
                // the caller.
                throw new Exception("Something went wrong while retrieving Patch My PC apps. Please try again later or contact support if the problem persists.");
            }
        }

        private PMPCApp LoadApp(pmpc.appcatbroker.client.ProductSummaryDto product)
        {
            PMPCApp app = new(this, product);

            // A missing or undecodable icon leaves the app without a logo instead of failing the
            // load.
            if (product.IconBase64.IsEmpty())
            {
                return app;
            }

            // The buffer is sized by the string length, which is always at least the decoded size.
            // "AAAA", for example, has 4 characters and decodes to 3 bytes; the array is then
            // trimmed to bytesWritten.
            byte[] decodedIcon = new byte[product.IconBase64.Length];

            if (Convert.TryFromBase64String(product.IconBase64, decodedIcon, out int bytesWritten) is false)
            {
                return app;
            }

            byte[] iconBytes = decodedIcon.AsSpan(0, bytesWritten).ToArray();
            app.GeneralInfo.Logo = MemoryLogoSource.Create(iconBytes);

            return app;
        }

        private async Task ProcessInitializeNewExceptions(Exception ex)
        {
            if (ex is not PMPCAppInitializationCancelledException)
            {
                Logger.Error("Failed to prepare selected package for Patch My PC upload review.", ex);
            }

            // A cancellation exception shows its own message; any other exception shows a generic
            // one.
            var msg = ex switch
            {
                PMPCAppInitializationCancelledException => ex.Message,
                _ => "Unable to initialize application details.",
            };

            Logger.Error(msg, ex);
            await _tenant.DialogManager.ShowErrorAsync(msg);
        }

        /// <summary>
        /// Returns the first index whose LastModified is not newer than the app's, keeping
        /// newest-first order. Listed apps without a date are skipped. With listed timestamps 5, 3,
        /// 1 and an app at 4, the result is 1. An app without a date goes to index 0, and one older
        /// than every dated entry goes to the end.
        /// </summary>
        private int CalculateAppInsertPosition(PMPCApp app)
        {
            if (app.LastModified is not DateTimeOffset lastModified)
            {
                return 0;
            }

            for (int i = 0; i < Apps.Count; ++i)
            {
                var listedApp = Apps[i];
                if (listedApp.LastModified is DateTimeOffset listedLastModified && lastModified >= listedLastModified)
                {
                    return i;
                }
            }

            return Apps.Count;
        }

        partial void OnFilterTextChanged(string? value)
        {
            // A running load is cancelled at once, even though the filtered reload starts only
            // after the debounce delay.
            if (Loader is not null && Loader.IsCompleted is false)
            {
                Loader.Cancel();
            }

            // The task is discarded; Filter catches its own cancellation, so a superseded call
            // ends quietly.
            _ = Filter(value);
        }
        private void Receive(AppClosingMessage message)
        {
            // A reply is sent only while some app is uploading, which asks the closing code to
            // confirm; otherwise the message is left unanswered.
            if (Apps.Any(app => app.State == PMPCApp.PMPCAppState.Uploading))
            {
                message.Reply($"Your PMPC package is still uploading. Do you want to close the application?");
            }
        }
    }
}
