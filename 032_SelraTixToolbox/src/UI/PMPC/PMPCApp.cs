/*
 * Holds one application entry and drives it from preparation through upload to remote processing.
 * An entry is created in one of three ways: from a local file path as a new app, from a remote
 * product summary, or from a parent app plus a file path as a new version. Local entries are
 * prepared by InitializeNew, which picks an initializer from the path, measures the folder and
 * validates the sections; after that, State follows the validation errors. Upload sends either
 * update or create metadata to the broker and, on success, polls through EvaluateStateAsync until
 * processing ends. State feeds every derived flag and the availability of each command, and
 * Dispose cancels both the polling loop and any running upload.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.AppDeployToolkit;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.Telemetry;
using SelraTix.Toolbox.Helpers;
using SelraTix.WinUI.Commons.Navigation;
using SelraTix.WinUI.Commons.Validation;
using Microsoft.UI.Xaml.Controls;
using pmpc.appcatbroker.client;
using pmpc.appcatbroker.sdk.Models;
using System.ComponentModel;
using System.Globalization;

namespace SelraTix.Toolbox.UI.PMPC
{
    internal partial class PMPCApp : ObservableValidatorExt, INavigableViewModel, IDisposable
    {
        /// <summary>
        /// The owning company. It gives access to the tenant services (dialogs, UI dispatcher,
        /// navigation, telemetry, licensing) and to the broker. AddVersion and Delete forward to
        /// its commands.
        /// </summary>
        private readonly PMPCCompany _company;

        /// <summary>
        /// The remote product id, which stays null until the entry exists remotely. When set,
        /// GetInitializer picks the remote initializer, and a Failed entry stops being editable.
        /// </summary>
        [ObservableProperty]
        private Guid? _id;

        [ObservableProperty]
        private Guid? _updateId;

        /// <summary>
        /// The path of the primary installer. Its directory is the folder that gets uploaded.
        /// </summary>
        [ObservableProperty]
        private string _fullPath;

        [ObservableProperty]
        private string _fileName;

        /// <summary>
        /// ShowFileCountAndSize needs this value, TotalSizeString and DirectoryPath all to be
        /// non-empty. All three are set only by InitializeNew.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ShowFileCountAndSize))]
        private string _fileCountString;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ShowFileCountAndSize))]
        private string _totalSizeString;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ShowFileCountAndSize))]
        private string _directoryPath;

        /// <summary>
        /// The four sections marked [Valid] are validated together with this object. The
        /// constructor subscribes to their error changes through
        /// SubscribeToChildErrorsChangedEvents.
        /// </summary>
        [ObservableProperty]
        [Valid]
        private PMPCAppGeneralInfo _generalInfo;

        [ObservableProperty]
        [Valid]
        private PMPCAppDeployment _deployment;

        [ObservableProperty]
        [Valid]
        private PMPCAppDetection _detection;

        [ObservableProperty]
        [Valid]
        private PMPCAppAdditionalInformation _additionalInformation;

        /// <summary>
        /// Passed as the progress reporter to the broker's create and update calls. It is reset at
        /// the start of each upload.
        /// </summary>
        [ObservableProperty]
        private PMPCUploadProgress _progress;

        [ObservableProperty]
        private string _description;

        /// <summary>
        /// Comes from the summary's LastUpdated for remote entries, or is set to the local time of
        /// a successful upload.
        /// </summary>
        [ObservableProperty]
        private DateTimeOffset? _lastModified;

        /// <summary>
        /// Each change to State raises the dependent flags and re-queries the four commands, so
        /// bindings and buttons follow it without further code.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsIndeterminateProcessing))]
        [NotifyPropertyChangedFor(nameof(IsDeterminateProcessing))]
        [NotifyPropertyChangedFor(nameof(IsProcessing))]
        [NotifyPropertyChangedFor(nameof(IsProcessed))]
        [NotifyPropertyChangedFor(nameof(IsEditable))]
        [NotifyCanExecuteChangedFor(nameof(UploadCommand))]
        [NotifyCanExecuteChangedFor(nameof(CancelUploadCommand))]
        [NotifyCanExecuteChangedFor(nameof(DeleteCommand))]
        [NotifyCanExecuteChangedFor(nameof(AddVersionCommand))]
        private PMPCAppState _state;

        [ObservableProperty]
        private string _successMessage;

        [ObservableProperty]
        private string _errorMessage;

        /// <summary>
        /// Set only for version uploads. It makes Upload send update metadata against the parent's
        /// ids, and it is cleared after a successful upload so the entry stands on its own.
        /// </summary>
        [ObservableProperty]
        private PMPCApp _parentApp;

        [ObservableProperty]
        private bool _generalInformationExpanded;

        [ObservableProperty]
        private bool _deploymentExpanded;

        [ObservableProperty]
        private bool _detectionExpanded;

        [ObservableProperty]
        private bool _additionalInformationExpanded;

        /// <summary>
        /// Replaced on each call to EvaluateStateAsync. Cancelling the previous source stops any
        /// earlier polling loop.
        /// </summary>
        private CancellationTokenSource _evaluateStateCts;
        /// <summary>
        /// A new source is created for each upload. CancelUpload and Dispose cancel it.
        /// </summary>
        private CancellationTokenSource _uploadCts;     
        private bool _disposedValue;

        /// <summary>
        /// For creating app from local directory/file
        /// </summary>
        public PMPCApp(PMPCCompany company, string filePath) : this(company)
        {
            // Backing fields are assigned directly, so no change notifications fire during
            // construction. Description shows the path until a successful upload replaces it.
            _fullPath = filePath;
            _fileName = Path.GetFileName(filePath);
            _description = filePath;
        }

        /// <summary>
        /// From remote
        /// </summary>
        public PMPCApp(PMPCCompany company, ProductSummaryDto productSummaryDto) : this(company)
        {
            // The chained private constructor has already created the sections, so they can be
            // filled in here.
            _id = productSummaryDto.Id;
            _updateId = productSummaryDto.UpdateId;
            _description = productSummaryDto.Description;
            _generalInfo.Name = productSummaryDto.DisplayName;
            _generalInfo.Description = productSummaryDto.Description;
            _generalInfo.Language = productSummaryDto.Language;
            _generalInfo.Vendor = productSummaryDto.VendorName;
            _detection.Version = productSummaryDto.Version;
            _lastModified = productSummaryDto.LastUpdated;
            // Polling starts from the summary's state without being awaited. EvaluateStateAsync
            // handles its own errors by dispatching them to OnError.
            _ = EvaluateStateAsync(productSummaryDto);
        }

        /// <summary>
        /// Promote/new version upload
        /// </summary>
        public PMPCApp(PMPCApp parentApp, string filePath) : this(parentApp._company)
        {
            // A version inherits the parent's metadata and locks the fields the parent owns,
            // through the IsEditable flags set below. The parent's logo must be non-null, because
            // its Data is read here.
            _parentApp = parentApp;
            _fullPath = filePath;
            _fileName = Path.GetFileName(filePath);
            _description = filePath;
            GeneralInfo.Name = parentApp.GeneralInfo.Name;
            GeneralInfo.Vendor = parentApp.GeneralInfo.Vendor;
            GeneralInfo.Description = parentApp.GeneralInfo.Description;
            GeneralInfo.Language = parentApp.GeneralInfo.Language;
            GeneralInfo.Logo = MemoryLogoSource.Create(parentApp.GeneralInfo.Logo.Data);
            GeneralInfo.Packager = parentApp.GeneralInfo.Packager;
            GeneralInfo.Owner = parentApp.GeneralInfo.Owner;
            GeneralInfo.InformationUrl = parentApp.GeneralInfo.InformationUrl;
            GeneralInfo.PrivacyUrl = parentApp.GeneralInfo.PrivacyUrl;
            GeneralInfo.IsEditable = false;
            Deployment.PrimaryInstallerFile = parentApp.Deployment.PrimaryInstallerFile;
            Deployment.SilentInstallParams = parentApp.Deployment.SilentInstallParams;
            Deployment.SilentUninstallParams = parentApp.Deployment.SilentUninstallParams;
            Deployment.InstallContext = parentApp.Deployment.InstallContext;
            Deployment.Architecture = parentApp.Deployment.Architecture;
            Deployment.ConflictingProcesses = parentApp.Deployment.ConflictingProcesses;
            Deployment.MsiProductCode = parentApp.Deployment.MsiProductCode;
            Deployment.IsProductCodeRequired = parentApp.Deployment.IsProductCodeRequired;
            Deployment.IsInstallContextEditable = false;
            Deployment.IsArchitectureEditable = false;
            Detection.AppsAndFeaturesName = parentApp.Detection.AppsAndFeaturesName;
            Detection.Version = parentApp.Detection.Version;
            AdditionalInformation.Notes = parentApp.AdditionalInformation.Notes;
            AdditionalInformation.IsEditable = false;
        }

        /// <summary>
        /// Shared by all three public constructors. ErrorsChanged is not wired here: only
        /// InitializeNew ties State to validation, so remote entries are not recomputed from
        /// errors.
        /// </summary>
        private PMPCApp(PMPCCompany company)
        {
            _company = company;
            _generalInfo = new PMPCAppGeneralInfo(company.Tenant.DialogManager);
            _deployment = new PMPCAppDeployment(company.Tenant.DialogManager);
            _detection = new PMPCAppDetection(company.Tenant.DialogManager);
            _additionalInformation = new PMPCAppAdditionalInformation(company.Tenant.DialogManager);
            _progress = new PMPCUploadProgress(company.Tenant.UIDispatcher);
            _generalInformationExpanded = true;
            _deploymentExpanded = true;
            _detectionExpanded = true;
            _additionalInformationExpanded = true;
            _generalInfo.PropertyChanged += GeneralInfo_PropertyChanged;
            
            SubscribeToChildErrorsChangedEvents();
        }

        public PMPCCompany Company => _company;

        /// <summary>
        /// Falls back to the file name while GeneralInfo.Name is empty.
        /// </summary>
        public string Header => GeneralInfo.Name.IsNotEmpty() ? GeneralInfo.Name : FileName;

        public bool IsDeterminateProcessing => State == PMPCAppState.Uploading;

        /// <summary>
        /// These are the states that have no measurable progress, so the UI shows an indeterminate
        /// indicator.
        /// </summary>
        public bool IsIndeterminateProcessing => State == PMPCAppState.Initializing || State == PMPCAppState.Cancelling || State == PMPCAppState.Processing;

        public bool IsProcessing => IsIndeterminateProcessing || IsDeterminateProcessing;

        public bool IsProcessed => State == PMPCAppState.Processed;

        public bool ShowFileCountAndSize => FileCountString.IsNotEmpty() && TotalSizeString.IsNotEmpty() && DirectoryPath.IsNotEmpty();

        /// <summary>
        /// A failed new app with no Id, for example one rejected before the broker assigned ids,
        /// stays editable so it can be retried. Once Id is set, Failed is read-only.
        /// </summary>
        public bool IsEditable => State == PMPCAppState.Valid || State == PMPCAppState.ValidationFailed || (State == PMPCAppState.Failed && Id is null); 

        public void OnNavigatedTo()
        {
            // Not awaited. InitializeFromRemote returns at once unless State is Processed.
            _ = InitializeFromRemote();
        }

        [RelayCommand]
        private void Open()
        {
            _company.Tenant.NavigationService.Navigate(this);
        }

        [RelayCommand]
        private void Close()
        {
            _company.Tenant.NavigationService.Navigate(_company);
        }

        [RelayCommand(CanExecute = nameof(CanAddVersion))]
        private async Task AddVersion()
        {
            // Passes this entry to the company's command. CanAddVersion asks that same command and
            // is re-queried on every State change.
            await _company.AddVersionCommand.ExecuteAsync(this);
        }

        private bool CanAddVersion() => _company.AddVersionCommand.CanExecute(this);

        internal async Task InitializeFromRemote()
        {
            // Only a remote entry that has finished processing loads its details. Switching to
            // Initializing also makes later navigations skip the load while it runs.
            if (State != PMPCAppState.Processed)
            {
                return;
            }
            
            ErrorMessage = null;
            State = PMPCAppState.Initializing;
            try
            {
                await GetInitializer(this).InitAsync(this);                
            }
            catch (Exception e)
            {
                OnError(e);
            }
            finally
            {
                // State returns to Processed even after an error. ErrorMessage, set by OnError,
                // carries the failure.
                State = PMPCAppState.Processed;
            }
        }

        /// <summary>
        /// Prepares a local package (a new app or a new version): the matching initializer reads
        /// it, the folder's size and file count are shown (the whole folder is uploaded) and the
        /// sections are validated; from then on State follows the validation. Throws when the
        /// package cannot be read, so the caller can drop the entry.
        /// </summary>
        internal async Task InitializeNew()
        {
            State = PMPCAppState.Initializing;
            // Exceptions from the initializer are not caught here and reach the caller.
            await GetInitializer(this).InitAsync(this);

            DirectoryPath = Path.GetDirectoryName(FullPath);
            // The directory scan runs on the thread pool rather than the calling thread.
            var (fileSize, fileCount) = await Task.Run(GetDirectorySizeAndFileCount);
            TotalSizeString = FileSystemHelpers.FormatFileSize(fileSize);
            // N0 uses the current culture. For example, 1234 gives "| 1,234 files" where the comma
            // is the group separator.
            FileCountString = $"| {fileCount:N0} files";

            // The first validation runs before the handler is attached. The call below then sets
            // the starting State, and later error changes keep it current.
            Validate();
            ErrorsChanged += PMPCApp_ErrorsChanged;
            CalculateStateBasedOnValidation();
        }

        /// <summary>
        /// The checks run in order. An Id wins over any path, so an uploaded entry always loads
        /// from remote. A path plus a parent wraps the path initializer in the version initializer,
        /// and everything else uses the path initializer directly.
        /// </summary>
        private static IPMPCAppInitializer GetInitializer(PMPCApp app)
        {
            if (app.Id.HasValue)
            {
                return new PMPCAppFromRemoteInitializer(app._company.AppCatBroker);
            }

            if (app.FullPath.IsNotEmpty() && app.ParentApp is not null)
            {
                return new PMPCAppVersionInitializer(GetPathBasedInitializer(app));
            }

            return GetPathBasedInitializer(app);
        }

        private static IPMPCAppInitializer GetPathBasedInitializer(PMPCApp app)
        {
            // The project check on the folder comes before the extension checks, so an .exe or
            // .msi inside a valid project folder uses the project initializer.
            if (AppDeployToolkitProject.IsValidProject(Path.GetDirectoryName(app.FullPath)))
            {
                return new PMPCAppFromPsadtProjectInitializer();
            }

            string extension = Path.GetExtension(app.FullPath);
            // Extensions are compared ignoring case, so "SETUP.MSI" matches. Any unlisted
            // extension falls through to the as-is initializer.
            if (".msi".Equals(extension, StringComparison.OrdinalIgnoreCase))
            {
                return new PMPCAppFromMsiInitializer();
            }

            if (".mst".Equals(extension, StringComparison.OrdinalIgnoreCase))
            {
                return new PMPCAppFromMstInitializer(app._company.Tenant.DialogManager);
            }

            if (".exe".Equals(extension, StringComparison.OrdinalIgnoreCase))
            {
                return new PMPCAppFromExeInitializer();
            }

            return new PMPCAppAsIsInitializer();
        }

        /// <summary>
        /// Each pass maps the summary's state to State. Completed becomes Processed, the listed end
        /// states become Failed, and anything else, including a null summary, becomes Processing.
        /// Only Processing loops again, waiting 5 s and then searching by display name.
        /// </summary>
        private async Task EvaluateStateAsync(ProductSummaryDto productSummaryDto = null)
        {
            _evaluateStateCts?.Cancel();
            _evaluateStateCts = new();
            CancellationToken cancellationToken = _evaluateStateCts.Token;
            try
            {
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (productSummaryDto?.State == UpdateState.Completed)
                    {
                        // The dispatch is awaited, so the State check below sees the value just
                        // set.
                        await _company.Tenant.UIDispatcher.EnqueueAsync(() => State = PMPCAppState.Processed).ConfigureAwait(false);
                    }
                    else if (productSummaryDto?.State == UpdateState.Cancelled || productSummaryDto?.State == UpdateState.Canceled ||
                             productSummaryDto?.State == UpdateState.Audit || productSummaryDto?.State == UpdateState.Declined || 
                             productSummaryDto?.State == UpdateState.Void || productSummaryDto?.State == UpdateState.Unknown)
                    {
                        await _company.Tenant.UIDispatcher.EnqueueAsync(() => OnError($"Processing failed. App state: \"{productSummaryDto.State}\"", true)).ConfigureAwait(false);
                    }
                    else
                    {
                        await _company.Tenant.UIDispatcher.EnqueueAsync(() => State = PMPCAppState.Processing).ConfigureAwait(false);
                    }

                    if (State != PMPCAppState.Processing)
                    {
                        return;
                    }

                    // The delay observes the token. A newer evaluation or Dispose therefore ends
                    // the loop through OperationCanceledException, which is swallowed.
                    await Task.Delay(5000, cancellationToken).ConfigureAwait(false); // wait 5 seconds
                    var searchRequest = new ProductFilterRequest() { DisplayNameSearchString = GeneralInfo.Name, SortField = "LastUpdated" };
                    Result<ProductFilterResponse> searchResult = await _company.AppCatBroker.SearchApplicationsAsync(searchRequest, cancellationToken).ConfigureAwait(false);
                    if (!searchResult.IsFailure)
                    {
                        // The match is an exact, case-sensitive name comparison. When nothing
                        // matches, the summary becomes null and the next pass sets Processing
                        // again. When the search fails, the previous summary is reused.
                        productSummaryDto = searchResult.Value.Products.Where(product => string.Equals(product.DisplayName, GeneralInfo.Name)).FirstOrDefault();
                    }
                }
            }
            catch (OperationCanceledException) {}
            catch (Exception e)
            {
                // Any other error marks the entry Failed on the UI thread.
                await _company.Tenant.UIDispatcher.EnqueueAsync(() => OnError(e)).ConfigureAwait(false);
            }
        }

        [RelayCommand(CanExecute = nameof(CanUpload))]
        private async Task Upload()
        {
            // Telemetry is sent once per upload attempt, before any other step.
            _company.Tenant.TelemetryProvider.SendEvent(new PMPCUploadEvent(_company.Tenant.LicenseManager.GetLicense()));
            _uploadCts = new();
            SuccessMessage = null;
            ErrorMessage = null;
            Progress.Reset();
            // Uploading disables Upload (IsEditable turns false) and enables CancelUpload.
            State = PMPCAppState.Uploading;
            if (!Directory.Exists(AppTempDirManager.GetTemptDirPath()))
            {
                Directory.CreateDirectory(AppTempDirManager.GetTemptDirPath());
            }

            // A new Guid name per upload keeps the temp logos of different entries from sharing a
            // path.
            string tempLogoPath = Path.Combine(AppTempDirManager.GetTemptDirPath(), $"{Guid.NewGuid()}.png");

            try
            {
                await File.WriteAllBytesAsync(tempLogoPath, GeneralInfo.Logo.Data);

                CancellationToken cancellationToken = _uploadCts.Token;
                // Up to 10 chunks and 10 files are processed at once, and hashing runs one task
                // per logical processor.
                var uploadOptions = new ChunkUploadOptions
                {
                    MaxChunkConcurrency = 10,
                    MaxFileConcurrency = 10,
                    MaxHashingConcurrency = Environment.ProcessorCount
                };
                
                Result<ApplicationData> applicationDataResult;
                // A version sends only deployment and detection data against the parent's product.
                // The parent must already have both Id and UpdateId; otherwise Value throws and
                // the catch below reports it.
                if (ParentApp is not null)
                {                    
                    var updateMetadata = new ApplicationUpdateMetadata
                    {
                        ProductId = ParentApp.Id.Value,
                        UpdateId = ParentApp.UpdateId.Value,
                        FolderPath = Path.GetDirectoryName(FullPath),
                        PrimaryInstallerFile = FullPath,
                        CmdArguments = Deployment.SilentInstallParams,                        
                        SilentUninstallArg = Deployment.SilentUninstallParams,
                        ArpDisplayNameMatch = Detection.AppsAndFeaturesName,
                        ArpVersionMatch = Detection.Version,
                        MsiProductCode = Guid.TryParse(Deployment.MsiProductCode, out Guid productCode) ? productCode : null,
                        ConflictingProcesses = Deployment.ConflictingProcesses?.Distinct().ToList(),                        
                    };
                    applicationDataResult = await _company.AppCatBroker.UpdateApplicationAsync(updateMetadata, uploadOptions, Progress, cancellationToken);
                }
                else
                {
                    // InstallContext and Architecture must be set, because Value throws on null.
                    // An empty or unparsable MsiProductCode becomes null, and duplicate
                    // conflicting processes are removed. The notes text fills both notes fields.
                    var appMetadata = new ApplicationMetadata
                    {
                        FolderPath = Path.GetDirectoryName(FullPath),
                        PrimaryInstallerFile = FullPath,
                        DisplayName = GeneralInfo.Name,
                        Description = GeneralInfo.Description,
                        Publisher = GeneralInfo.Vendor,
                        Language = GeneralInfo.Language,
                        Developer = GeneralInfo.Packager,
                        Owner = GeneralInfo.Owner,
                        PrivacyUrl = GeneralInfo.PrivacyUrl,
                        InformationalUrl = GeneralInfo.InformationUrl,
                        InstallContext = Deployment.InstallContext.Value,
                        Architecture = Deployment.Architecture.Value,
                        CmdArguments = Deployment.SilentInstallParams,                        
                        SilentUninstallArg = Deployment.SilentUninstallParams,
                        ArpDisplayNameMatch = Detection.AppsAndFeaturesName,
                        ArpVersionMatch = Detection.Version,
                        IconPath = tempLogoPath,
                        Notes = AdditionalInformation.Notes,
                        IntuneNotes = AdditionalInformation.Notes,
                        MsiProductCode = Guid.TryParse(Deployment.MsiProductCode, out Guid productCode) ? productCode : null,
                        ConflictingProcesses = Deployment.ConflictingProcesses?.Distinct().ToList()
                    };
                    applicationDataResult = await _company.AppCatBroker.CreateApplicationAsync(appMetadata, uploadOptions, Progress, cancellationToken);
                }

                // On success the entry adopts the returned ids and drops ParentApp. Polling is
                // awaited, so the lines that follow run only once it stops.
                if (applicationDataResult.IsSuccess)
                {
                    Id = applicationDataResult.Value.ProductId;
                    UpdateId = applicationDataResult.Value.UpdateId;
                    ParentApp = null;
                    await EvaluateStateAsync();

                    var now = DateTime.Now;
                    // The "t" format gives a short time in the installed UI culture, such as
                    // "14:05" or "2:05 PM".
                    SuccessMessage = $"Upload to Patch My PC successful | {now.ToString("t", CultureInfo.InstalledUICulture)}";
                    LastModified = now;
                    Description = GeneralInfo.Description;
                }
                else
                {
                    OnError(applicationDataResult.Error.Message, true);                    
                }
            }
            catch (Exception e)
            {
                // A user cancellation is reported without being logged. Other errors are unwrapped
                // and logged through OnError.
                bool logMessage = true;
                string message;
                if (e is OperationCanceledException)
                {
                    message = "Upload cancelled by user.";
                    logMessage = false;
                }                
                else
                {
                    message = e.Unwrap().Message;
                }
                OnError(message, logMessage);
            }   
            finally
            {
                // The temp logo is removed whatever the outcome, with the deletion wrapped in
                // SafeInvoke.
                ActionsExtensions.SafeInvoke(() => File.Delete(tempLogoPath));
            }
        }

        /// <summary>
        /// This allows Valid entries and failed entries without an Id. Failed entries that have an
        /// Id cannot upload.
        /// </summary>
        private bool CanUpload() => IsEditable && State != PMPCAppState.ValidationFailed;

        [RelayCommand(CanExecute = nameof(CanCancelUpload))]
        private async Task CancelUpload()
        {
            ContentDialogResult result = await _company.Tenant.DialogManager.ShowDialogAsync("Cancel", "Are you sure you want to cancel? Package will not be uploaded to Patch My PC.", "Yes", "No");
            // Only the primary ("Yes") button cancels. Cancelling shows the indeterminate
            // indicator until the broker call throws, which lands in Upload's catch as Failed.
            if (result == ContentDialogResult.Primary)
            {
                State = PMPCAppState.Cancelling;
                _uploadCts.Cancel();
            }
        }

        private bool CanCancelUpload() => State == PMPCAppState.Uploading;

        [RelayCommand(CanExecute = nameof(CanDelete))]
        private async Task Delete()
        {
            await _company.DeleteAppCommand.ExecuteAsync(this);
        }

        private bool CanDelete() => _company.DeleteAppCommand.CanExecute(this);

        /// <summary>
        /// Moves the entry to Failed and shows the message. Logging can be skipped, as it is for
        /// user cancellation.
        /// </summary>
        private void OnError(string message, bool logMessage = true)
        {
            State = PMPCAppState.Failed;
            ErrorMessage = message;

            if (logMessage)
            {
                Logger.Error(message);
            }
        }

        /// <summary>
        /// Logs the unwrapped message together with the exception itself.
        /// </summary>
        private void OnError(Exception ex)
        {
            State = PMPCAppState.Failed;
            ErrorMessage = ex.Unwrap().Message;
            Logger.Error(ErrorMessage, ex);
        }

        private (long FileSize, int FileCount) GetDirectorySizeAndFileCount() => FileSystemHelpers.GetDirectorySizeAndFileCount(FullPath);

        private void GeneralInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The nameof yields "Name", so only name edits re-raise Header.
            if (e.PropertyName == nameof(_generalInfo.Name))
            {
                OnPropertyChanged(nameof(Header));
            }
        }
        
        private void PMPCApp_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            CalculateStateBasedOnValidation();
        }

        /// <summary>
        /// Maps the current validation result onto State: any error gives ValidationFailed, and
        /// none gives Valid.
        /// </summary>
        private void CalculateStateBasedOnValidation()
        {
            if (HasErrors)
            {
                State = PMPCAppState.ValidationFailed;
                return;
            }
            State = PMPCAppState.Valid;
        }

        /// <summary>
        /// A local entry normally moves Initializing → Valid/ValidationFailed → Uploading (→
        /// Cancelling) → Processing → Processed or Failed. A remote entry uses Processing,
        /// Processed, Failed, and Initializing while its details load.
        /// </summary>
        internal enum PMPCAppState
        {
            Initializing,
            ValidationFailed,
            Valid,
            Uploading,
            Processing,
            Cancelling,
            Processed,
            Failed
        }

        public void Dispose()
        {
            // Both sources are cancelled before being disposed, so running loops observe
            // cancellation. The flag makes repeated calls do nothing beyond SuppressFinalize.
            if (!_disposedValue)
            {
                _uploadCts?.Cancel();
                _evaluateStateCts?.Cancel();
                _uploadCts?.Dispose();
                _evaluateStateCts?.Dispose();
                _disposedValue = true;
            }
            GC.SuppressFinalize(this);
        }
    }
}
