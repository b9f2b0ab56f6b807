using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Graph.Beta.Models;
using Microsoft.UI.Xaml.Controls;
using SelraTix.AppDeployToolkit;
using SelraTix.Commons;
using SelraTix.Intune;
using SelraTix.Logging;
using SelraTix.Toolbox.UI.Detection;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Navigation;

namespace SelraTix.Toolbox.UI.Intune;

/// <summary>
/// One Win32 app of an Intune tenant: either a local package prepared for upload (a setup file,
/// an MSI/MST/MSP, a PSADT project or a .intunewin) or an app read back from Intune. Its sections
/// are filled by the initializer that fits the source, edited through their dialogs and sent to
/// Intune as one Win32LobApp through the tenant's IIntuneDeviceAppManager.
/// </summary>
internal partial class IntuneApp : ObservableRecipient, INavigableViewModel
{
    private readonly IntuneTenant _tenant;
    private CancellationTokenSource? _uploadCts;

    [ObservableProperty]
    private string _fullPath;

    [ObservableProperty]
    private string _fileName;

    [ObservableProperty]
    private Win32LobApp? _mobileApp;

    [ObservableProperty]
    private DateTime? _creationDate;

    [ObservableProperty]
    private bool _isAssigned;

    [ObservableProperty]
    private string? _intuneUrl;

    [ObservableProperty]
    private double _progress;

    [ObservableProperty]
    private string? _error;

    /// <summary>
    /// A change is also sent to recipients (the tenant refreshes its sign-out command with it).
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedRecipients]
    [NotifyPropertyChangedFor(nameof(IsIndeterminateProcessing))]
    [NotifyPropertyChangedFor(nameof(IsDeterminateProcessing))]
    [NotifyPropertyChangedFor(nameof(IsProcessing))]
    [NotifyPropertyChangedFor(nameof(IsEditable))]
    [NotifyCanExecuteChangedFor(nameof(UploadCommand))]
    [NotifyCanExecuteChangedFor(nameof(CancelUploadCommand))]
    private IntuneAppState _state;

    /// <summary>
    /// A local package to prepare and upload.
    /// </summary>
    public IntuneApp(IntuneTenant tenant, string fullPath) : this(tenant)
    {
        _fullPath = fullPath;
        _fileName = Path.GetFileName(fullPath);
    }

    /// <summary>
    /// An app read from Intune.
    /// </summary>
    public IntuneApp(IntuneTenant tenant, Win32LobApp mobileApp) : this(tenant)
    {
        _mobileApp = mobileApp;
        _fileName = mobileApp.FileName;
    }

    private IntuneApp(IntuneTenant tenant)
    {
        _tenant = tenant;
        GeneralInfo = new IntuneAppGeneralInfo(tenant.DialogManager, tenant.Categories ?? []);
        Deployment = new IntuneAppDeployment(tenant.DialogManager);
        DetectionRules = new DetectionRules(tenant.DialogManager);
        AdditionalInformation = new IntuneAppAdditionalInformation(tenant.DialogManager);
        GroupAssignments = new IntuneAppGroupAssignments(tenant.DialogManager);
        GeneralInfo.PropertyChanged += GeneralInfo_PropertyChanged;
    }

    public IntuneTenant Tenant => _tenant;

    public IntuneAppGeneralInfo GeneralInfo { get; }

    public IntuneAppDeployment Deployment { get; }

    public DetectionRules DetectionRules { get; }

    public IntuneAppAdditionalInformation AdditionalInformation { get; }

    public IntuneAppGroupAssignments GroupAssignments { get; }

    /// <summary>
    /// The file name until the app has a name.
    /// </summary>
    public string Header => GeneralInfo.Name.IsNotEmpty() ? GeneralInfo.Name : FileName;

    public bool IsIndeterminateProcessing => State is IntuneAppState.Initializing or IntuneAppState.Committing or IntuneAppState.Cancelling;

    public bool IsDeterminateProcessing => State is IntuneAppState.Converting or IntuneAppState.Uploading;

    public bool IsProcessing => IsIndeterminateProcessing || IsDeterminateProcessing;

    /// <summary>
    /// A prepared package can be edited until it is sent; a failed upload can be edited and sent
    /// again.
    /// </summary>
    public bool IsEditable => State is IntuneAppState.ReadyToUpload or IntuneAppState.ValidationFailed or IntuneAppState.UploadFailed;

    /// <summary>
    /// Fills the sections from the source. A local package then takes the tenant's default group
    /// assignments and is validated; an app read from Intune is shown as uploaded. Throws when the
    /// source cannot be read (the caller removes the app).
    /// </summary>
    public async Task Initialize()
    {
        State = IntuneAppState.Initializing;
        await GetInitializer().InitAsync(this);

        if (MobileApp is not null)
        {
            State = IntuneAppState.Uploaded;
            return;
        }

        CopyGroupSelection(_tenant.AppTemplate.GroupAssignments.Required, GroupAssignments.Required);
        CopyGroupSelection(_tenant.AppTemplate.GroupAssignments.AvailableForEnrolledServices, GroupAssignments.AvailableForEnrolledServices);
        CopyGroupSelection(_tenant.AppTemplate.GroupAssignments.Uninstall, GroupAssignments.Uninstall);

        foreach (var validator in Validators)
        {
            validator.Validate();
            validator.ErrorsChanged += Section_ErrorsChanged;
        }

        CalculateStateBasedOnValidation();
    }

    [RelayCommand]
    private void Close()
    {
        _tenant.NavigationService.Navigate(_tenant);
    }

    /// <summary>
    /// A package that is not a .intunewin is first wrapped by the tenant's .intunewin builder; the
    /// .intunewin is then uploaded with the app's settings.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanUpload))]
    private async Task Upload()
    {
        _uploadCts = new();
        CancellationToken cancellationToken = _uploadCts.Token;
        IUIDispatcher uiDispatcher = _tenant.UIDispatcher;
        var progressDispatcher = new ProgressDispatcher(uiDispatcher, progress => Progress = progress);
        Error = null;
        Progress = 0;

        try
        {
            Win32LobApp win32LobApp = ToWin32LobApp();
            string intunewinPath = FullPath;

            if (!".intunewin".Equals(Path.GetExtension(FullPath), StringComparison.OrdinalIgnoreCase))
            {
                State = IntuneAppState.Converting;
                var convertCallback = new IntuneProgressCallback(callback => progressDispatcher.EnqueueProgressAsync(callback.Progress));
                intunewinPath = await Task.Run(() => _tenant.IntunewinFileBuilder.Build(FullPath, convertCallback, cancellationToken), cancellationToken);
            }

            State = IntuneAppState.Uploading;
            var uploadCallback = new IntuneProgressCallback(callback =>
            {
                if (callback.CurrentStage?.Name == "Committing" && State == IntuneAppState.Uploading)
                {
                    _ = uiDispatcher.EnqueueAsync(() => State = IntuneAppState.Committing);
                }

                progressDispatcher.EnqueueProgressAsync(callback.Progress);
            });

            Win32LobApp uploadedApp = await Task.Run(() => _tenant.IntuneDeviceAppManager.UploadAsync(intunewinPath, win32LobApp, uploadCallback, cancellationToken), cancellationToken);

            MobileApp = uploadedApp;
            CreationDate = uploadedApp.CreatedDateTime?.LocalDateTime ?? DateTime.Now;
            IntuneUrl = string.Format("https://intune.microsoft.com/#view/Microsoft_Intune_Apps/SettingsMenu/~/0/appId/{0}", uploadedApp.Id);
            Progress = 1;
            State = IntuneAppState.Uploaded;
        }
        catch (OperationCanceledException)
        {
            Error = "Upload cancelled by user.";
            State = IntuneAppState.UploadFailed;
        }
        catch (Exception ex)
        {
            Logger.Error("Failed to upload the app to Intune.", ex);
            Error = ex.Unwrap().Message;
            State = IntuneAppState.UploadFailed;
        }
    }

    private bool CanUpload() => State is IntuneAppState.ReadyToUpload or IntuneAppState.UploadFailed && MobileApp is null;

    [RelayCommand(CanExecute = nameof(CanCancelUpload))]
    private async Task CancelUpload()
    {
        ContentDialogResult result = await _tenant.DialogManager.ShowDialogAsync("Cancel", "Are you sure you want to cancel? Package will not be uploaded to Intune.", "Yes", "No");
        if (result == ContentDialogResult.Primary && IsDeterminateProcessing)
        {
            State = IntuneAppState.Cancelling;
            _uploadCts?.Cancel();
        }
    }

    private bool CanCancelUpload() => IsDeterminateProcessing;

    /// <summary>
    /// The app as Intune takes it: app information, command lines, requirements, detection rules,
    /// selected categories and the group assignments.
    /// </summary>
    private Win32LobApp ToWin32LobApp()
    {
        var requirements = Deployment.Requirements;
        return new Win32LobApp
        {
            OdataType = "#microsoft.graph.win32LobApp",
            DisplayName = GeneralInfo.Name,
            DisplayVersion = GeneralInfo.Version,
            Description = GeneralInfo.Description,
            Publisher = GeneralInfo.Publisher,
            Developer = GeneralInfo.Packager,
            Owner = GeneralInfo.Owner,
            InformationUrl = GeneralInfo.InformationUrl,
            Notes = AdditionalInformation.Notes,
            LargeIcon = ToLargeIcon(GeneralInfo.Logo),
            InstallCommandLine = Deployment.CommandLines.InstallationCommandLine,
            UninstallCommandLine = Deployment.CommandLines.UninstallationCommandLine,
            InstallExperience = new Win32LobAppInstallExperience
            {
                RunAsAccount = requirements.InstallationBehavior,
                DeviceRestartBehavior = requirements.RestartBehavior,
                MaxRunTimeInMinutes = int.TryParse(requirements.InstallationTimeout, out int timeout) ? timeout : null,
            },
            AllowedArchitectures = requirements.Architecture,
            MinimumSupportedWindowsRelease = requirements.MinOsVersion,
            AllowAvailableUninstall = requirements.AllowAvailableUninstall,
            Rules = [.. DetectionRules.Rules.Select(rule => rule.ToWin32LobAppRule())],
            Categories = [.. GeneralInfo.Categories.Where(category => category.IsSelected).Select(category => category.Category)],
            Assignments = [
                .. ToAssignments(GroupAssignments.Required, InstallIntent.Required),
                .. ToAssignments(GroupAssignments.AvailableForEnrolledServices, InstallIntent.Available),
                .. ToAssignments(GroupAssignments.Uninstall, InstallIntent.Uninstall)
            ],
        };
    }

    /// <summary>
    /// Intune takes PNG or JPEG; any other image (an .ico, a BMP) is turned into PNG.
    /// </summary>
    private static MimeContent? ToLargeIcon(LogoSource? logo)
    {
        byte[]? data = logo?.Data;
        if (data is null || data.Length == 0)
        {
            return null;
        }

        if (data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8)
        {
            return new MimeContent { Type = "image/jpeg", Value = data };
        }

        return new MimeContent { Type = "image/png", Value = IconExtractor.ImageToPngWithSignatureCorrection(data) };
    }

    /// <summary>
    /// One assignment per included group (the "All devices" and "All users" entries target all
    /// devices and all licensed users) and one exclusion per excluded group.
    /// </summary>
    private static IEnumerable<MobileAppAssignment> ToAssignments(IntuneAppGroupSelection selection, InstallIntent intent)
    {
        foreach (IntuneAppGroup group in selection.IncludedGroups)
        {
            DeviceAndAppManagementAssignmentTarget target = group.Id switch
            {
                "AllDevices" => new AllDevicesAssignmentTarget(),
                "AllUsers" => new AllLicensedUsersAssignmentTarget(),
                _ => new GroupAssignmentTarget { GroupId = group.Id },
            };
            yield return new MobileAppAssignment { Intent = intent, Target = target };
        }

        foreach (IntuneAppGroup group in selection.ExcludedGroups)
        {
            yield return new MobileAppAssignment { Intent = intent, Target = new ExclusionGroupAssignmentTarget { GroupId = group.Id } };
        }
    }

    private IIntuneAppInitializer GetInitializer()
    {
        if (MobileApp is not null)
        {
            return new IntuneAppFromWin32LobAppInitializer();
        }

        var dialogManager = _tenant.DialogManager;
        var templateSettings = _tenant.AppTemplate.Settings;

        // A file inside a deployment-toolkit project stands for the whole project.
        if (AppDeployToolkitProject.IsValidProject(Path.GetDirectoryName(FullPath)))
        {
            return new IntuneAppFromPsadtProjectInitializer(dialogManager, templateSettings);
        }

        return Path.GetExtension(FullPath).ToLowerInvariant() switch
        {
            ".intunewin" => new IntuneAppFromIntuneWinFileInitializer(dialogManager, templateSettings),
            ".msi" or ".msp" => new IntuneAppFromMsiInitializer(dialogManager, templateSettings),
            ".mst" => new IntuneAppFromMstInitializer(dialogManager, templateSettings),
            _ => new IntuneAppFromExeInitializer(templateSettings),
        };
    }

    private static void CopyGroupSelection(IntuneAppGroupSelection source, IntuneAppGroupSelection target)
    {
        target.Groups = [.. source.Groups.Select(group => new IntuneAppGroup(group))];
    }

    /// <summary>
    /// The sections that are validated; each is watched for error changes.
    /// </summary>
    private IEnumerable<SelraTix.WinUI.Commons.Validation.ObservableValidatorExt> Validators =>
    [
        GeneralInfo, Deployment.CommandLines, Deployment.Requirements, DetectionRules, AdditionalInformation,
        GroupAssignments.Required, GroupAssignments.AvailableForEnrolledServices, GroupAssignments.Uninstall
    ];

    private void Section_ErrorsChanged(object? sender, DataErrorsChangedEventArgs e)
    {
        CalculateStateBasedOnValidation();
    }

    /// <summary>
    /// Only a package waiting for upload follows its validation; a running or finished upload
    /// keeps its state.
    /// </summary>
    private void CalculateStateBasedOnValidation()
    {
        if (State is not (IntuneAppState.Initializing or IntuneAppState.ReadyToUpload or IntuneAppState.ValidationFailed or IntuneAppState.UploadFailed))
        {
            return;
        }

        State = Validators.Any(validator => validator.HasErrors) ? IntuneAppState.ValidationFailed : IntuneAppState.ReadyToUpload;
    }

    private void GeneralInfo_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Header follows the name.
        if (e.PropertyName == nameof(IntuneAppGeneralInfo.Name))
        {
            OnPropertyChanged(nameof(Header));
        }
    }

    internal enum IntuneAppState
    {
        Initializing,
        ValidationFailed,
        ReadyToUpload,
        Converting,
        Uploading,
        Committing,
        Cancelling,
        Uploaded,
        UploadFailed
    }
}
