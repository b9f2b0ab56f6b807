/*
 * Looks up a blueprint for the installer the main window has loaded and shows it for review. A
 * MainInstallerLoadedMessage starts a lookup that hashes the file and queries the Blueprints API
 * inside an ObservableTask held in Loader. Assigning BlueprintLookup rebuilds the detection list
 * and the install, uninstall and repair action lists. Opening or closing a project cancels the
 * lookup and clears its result. Apply broadcasts an ApplyBlueprintMessage, sends a telemetry event
 * carrying the stored hash and closes the window; Close only closes it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.WinUI;
using SelraTix.Blueprints.Api;
using SelraTix.Blueprints.Api.Models;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.Suite.Telemetry;
using SelraTix.Telemetry;
using SelraTix.WinUI.Commons;
using MasterWrapper.Base;
using MasterWrapper.UI.Messages;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.System;

namespace MasterWrapper.UI.Blueprints;

internal partial class BlueprintsWindowViewModel : ObservableRecipient, IProjectActionProcessor
{

    private readonly IWindowManager _blueprintsWindowManager;
    private readonly BlueprintsApiClient _blueprintsApiClient;
    private readonly MwAppInfo _mwAppInfo;
    private readonly SelraTix.Licensing.LicenseManager _licenseManager;
    private readonly ITelemetryProvider _telemetryProvider;
    private readonly ObservableCollection<BlueprintDetectionDisplayItem> _packageDetections = [];
    private readonly ObservableCollection<BlueprintMainActionDisplayItem> _installMainActions = [];
    private readonly ObservableCollection<BlueprintMainActionDisplayItem> _uninstallMainActions = [];
    private readonly ObservableCollection<BlueprintMainActionDisplayItem> _repairMainActions = [];
    /// <summary>
    /// Set only after the API call returns, and reset at the start of every lookup and on project
    /// open or close.
    /// </summary>
    private string? _installerHash;

    public BlueprintsWindowViewModel(
        [FromKeyedServices("BlueprintsWindowManager")] IWindowManager blueprintsWindowManager,
        BlueprintsApiClient blueprintsApiClient,
        MwAppInfo mwAppInfo,
        SelraTix.Licensing.LicenseManager licenseManager,
        ITelemetryProvider telemetryProvider)
    {
        _blueprintsWindowManager = blueprintsWindowManager;
        _blueprintsApiClient = blueprintsApiClient;
        _mwAppInfo = mwAppInfo;
        _licenseManager = licenseManager;
        _telemetryProvider = telemetryProvider;

        // The static lambda receives the recipient as a parameter, so it captures no reference to
        // this.
        Messenger.Register<BlueprintsWindowViewModel, MainInstallerLoadedMessage>(this, static (recipient, message) =>
        {
            recipient.TryRetrieveBlueprintAsync(message.FilePath);
        });
    }

    /// <summary>
    /// The generated setter also raises PropertyChanged for Blueprint and calls
    /// OnBlueprintLookupChanged, which rebuilds all four lists.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Blueprint))]
    public partial BlueprintLookup? BlueprintLookup { get; set; }

    [ObservableProperty]
    public partial ObservableTask? Loader { get; set; }

    partial void OnBlueprintLookupChanged(BlueprintLookup? value)
    {
        RefreshDetections();
        RefreshMainActions();
    }

    /// <summary>
    /// Only the first blueprint of a lookup is shown. An empty or null list gives null.
    /// </summary>
    public Blueprint? Blueprint => BlueprintLookup?.Blueprint is not null ? BlueprintLookup.Blueprint.FirstOrDefault() : null;

    public ObservableCollection<BlueprintDetectionDisplayItem> Detections => _packageDetections;
    public ObservableCollection<BlueprintMainActionDisplayItem> InstallMainActions => _installMainActions;
    public ObservableCollection<BlueprintMainActionDisplayItem> UninstallMainActions => _uninstallMainActions;
    public ObservableCollection<BlueprintMainActionDisplayItem> RepairMainActions => _repairMainActions;

    public void Process(ProjectActionProcessorArgs args)
    {
        if (args.Action == ProjectAction.Open || args.Action == ProjectAction.Close)
        {
            // Cancels the running lookup's token before its result is cleared.
            Loader?.Cancel();
            BlueprintLookup = null;
            _installerHash = null;
        }
    }

    private void TryRetrieveBlueprintAsync(string filePath)
    {
        if (Loader is not null && !Loader.IsCompleted) // If a previous task is still running
        {
            Loader.Cancel();

            // Only retrieve the blueprint for the latest file path
            Loader = new ObservableTask(ct => Loader.Task
                .ContinueWith(_ => GetBlueprintByInstallerHashAsync(filePath, ct), TaskScheduler.FromCurrentSynchronizationContext())
                .Unwrap()
            );

            return;
        }

        Loader = new ObservableTask(ct => GetBlueprintByInstallerHashAsync(filePath, ct));
    }

    private void RefreshDetections()
    {
        // The list is cleared even when Blueprint is null, so a missing blueprint leaves it empty.
        // Items are appended in the order file, product code, registry, script.
        Detections.Clear();
        if (Blueprint is null)
        {
            return;
        }

        foreach (var fileDetection in Blueprint.Detection.File)
        {
            Detections.Add(new BlueprintDetectionDisplayItem(fileDetection));
        }

        foreach (var productCodeDetection in Blueprint.Detection.ProductCode)
        {
            Detections.Add(new BlueprintDetectionDisplayItem(productCodeDetection));
        }

        foreach (var registryDetection in Blueprint.Detection.Registry)
        {
            Detections.Add(new BlueprintDetectionDisplayItem(registryDetection));
        }

        foreach (var scriptDetection in Blueprint.Detection.Script)
        {
            Detections.Add(new BlueprintDetectionDisplayItem(scriptDetection));
        }
    }

    private void RefreshMainActions()
    {
        InstallMainActions.Clear();
        UninstallMainActions.Clear();
        RepairMainActions.Clear();
        if (Blueprint is null)
        {
            return;
        }

        // Unlike the Detection lists, MainActions is checked for null. An action whose type is not
        // Install, Uninstall or Repair is dropped.
        if (Blueprint.MainActions is not null)
        {
            foreach (var mainAction in Blueprint.MainActions)
            {
                var item = new BlueprintMainActionDisplayItem(mainAction);
                if (mainAction.Type == MainAction_type.Install)
                {
                    InstallMainActions.Add(item);
                }
                else if (mainAction.Type == MainAction_type.Uninstall)
                {
                    UninstallMainActions.Add(item);
                }
                else if (mainAction.Type == MainAction_type.Repair)
                {
                    RepairMainActions.Add(item);
                }
            }
        }
    }

    private async Task GetBlueprintByInstallerHashAsync(string filePath, CancellationToken cancellationToken)
    {
        // Clearing first blanks the displayed result while the new lookup runs. The hash is
        // computed before the first await.
        BlueprintLookup = null;
        _installerHash = null;
        var installerHash = PackageTelemetryEvent.CalculateFileHash(filePath);

        try
        {
            BlueprintLookup = await _blueprintsApiClient.Blueprints.GetAsync(config =>
            {
                config.QueryParameters.Hash = installerHash;
            }, cancellationToken);

            _installerHash = installerHash;
        }
        catch (ApiError apiError)
        {
            // NOT_FOUND means no blueprint exists for this hash and leaves BlueprintLookup null.
            // Any other API error propagates out of the task.
            if (apiError.Code != "NOT_FOUND")
            {
                throw;
            }
        }
    }

    [RelayCommand]
    private async Task Close()
    {
        _blueprintsWindowManager.Close();
    }

    [RelayCommand]
    private async Task Apply()
    {
        // Both checks matter, because a lookup can contain no blueprints; in that case nothing is
        // applied, but the window still closes.
        if (BlueprintLookup is not null && Blueprint is not null)
        {
            WeakReferenceMessenger.Default.Send(new ApplyBlueprintMessage(BlueprintLookup));

            // Any exception from building or sending telemetry is swallowed, so the window still
            // closes after the message has been sent.
            try
            {
                var blueprintApplyTelemetryEvent = new BlueprintApplyTelemetryEvent(_mwAppInfo.ProductName, _licenseManager.GetLicense())
                {
                    PackageName = BlueprintLookup.ApplicationName,
                    PackageVendor = BlueprintLookup.Publisher,
                    PackageVersion = BlueprintLookup.Version,
                    Architecture = Blueprint.Architecture,
                    FileHash = _installerHash
                };
                _telemetryProvider.SendEvent(blueprintApplyTelemetryEvent);
            }
            catch
            {
            }
        }
        _blueprintsWindowManager.Close();
    }
}
