/*
 * Starts the WPF application. OnStartup shows a splash window on its own STA thread, builds the
 * shared services and view models through InitAppDependencies, then opens the main window and
 * shuts the splash thread down. InitAppDependencies spreads the setup work across tasks through
 * InitAsync and blocks until they all finish. If any of them fails, start-up ends with an error
 * box and exit code 1. Registered objects are later fetched with DependencyManager.Find, as
 * ShowLoginWindow and the unhandled-exception handler do. OnDispatcherUnhandledException keeps the
 * app running after dispatcher exceptions: it hides secondary windows while ExceptionHandler deals
 * with the error, then shows them again.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using SelraTix.WPF.Commons;
using System.IO;
using System.Linq;
using System.Xml;
using System.Threading.Tasks;
using System.Reflection;

using SelraTix.Config;
using SelraTix.Commons;
using SelraTix.Logging;

using SelraTix.Services;
using SelraTix.ViewModels;
using SelraTix.UI.Services;
using SelraTix.UI.EnvVars;
using SelraTix.UI.FeatureOverview;
using SelraTix.UI.FileEditor;
using SelraTix.UI.Registry;
using SelraTix.UI.ServiceControl;
using SelraTix.UI.Shortcuts;
using SelraTix.UI.AppSearch;
using SelraTix.UI.GeneralInfo;
using SelraTix.UI.SummaryInfo;
using SelraTix.UI.UninstallOrChangePrograms;
using SelraTix.UI.Upgrade;
using SelraTix.UI.CustomActions;
using SelraTix.UI.Templates;
using SelraTix.UI.MergeModules;
using SelraTix.UI.FileExtensions;
using SelraTix.UI.IniFiles;
using SelraTix.UI.ODBC;
using SelraTix.UI.Property;
using SelraTix.UI.TitleBar;
using System.Collections.Generic;
using SelraTix.Database.Config;
using SelraTix.Telemetry;
using SelraTix.Shared;
using SelraTix.Licensing;
using SelraTix.Support;
using System.Threading;
using SelraTix.UI;
using SelraTix.Commons.Events;
using SelraTix.Msi.Builder;
using SelraTix.Templates;
using SelraTix.Msi;
using MahApps.Metro.IconPacks;
using SelraTix.UI.StartupWindow;
using SelraTix.Converters;
using SelraTix.Presentation;
using System.Text.Json;

namespace SelraTix;

/// <summary>
/// Static holder for the command-line arguments. OnStartup assigns it before any dependency is
/// created, so code built during initialization can already read the arguments.
/// </summary>
public class CommandLineArgHolder
{
    public static string[] Args { get; set; }
}

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Assembly names handed to ApplicationEventManager.LoadEventListeners during initialization,
    /// with one call per entry.
    /// </summary>
    private static readonly List<string> EventListenerAssemblies =
    [
        "SelraTix"
    ];

    protected override void OnStartup(StartupEventArgs e)
    {
        // Subscribed before anything else, so the handler is in place for the rest of the
        // application's lifetime.
        Dispatcher.UnhandledException += OnDispatcherUnhandledException;

        SelraTix.WPF.Commons.CultureInfoExtensions.ConfigureAsInvariant();

        // Assigned on the splash thread. It is only touched again through that thread's
        // dispatcher, because the splash thread owns the window.
        StartupWindowLogo splashScreen = null;

        // The splash window gets its own thread and Dispatcher.Run loop, so it keeps painting
        // while this thread blocks in InitAppDependencies. IsBackground stops the thread from
        // holding the process open.
        var splashScreenThread = new Thread(() =>
        {
            splashScreen = new StartupWindowLogo();
            splashScreen.Show();
            Dispatcher.Run();
        })
        {
            IsBackground = true
        };

        // WPF windows need a single-threaded apartment, and the apartment state has to be set
        // before Start.
        splashScreenThread.SetApartmentState(ApartmentState.STA);
        splashScreenThread.Start();

        CommandLineArgHolder.Args = e.Args;

        try
        {
            // Blocks until every initialization task has finished or one has failed.
            InitAppDependencies();
        }
        catch (Exception ex)
        {
            // Task.WaitAll wraps task failures in an AggregateException. When a single task
            // failed, GetBaseException reaches the underlying exception, so the log and the
            // message box show its message.
            Logger.Error("Internal system error: " + ex.GetBaseException().Message, ex);
            // The null-conditional covers a splash thread that has no dispatcher yet, since
            // Dispatcher.FromThread returns null for such a thread.
            Dispatcher.FromThread(splashScreenThread)?.InvokeShutdown();
            MessageBox.Show(ex.GetBaseException().Message, "SelraTix", MessageBoxButton.OK, MessageBoxImage.Error);
            Shutdown(1);
            return;
        }

        // Created only after InitAppDependencies returns, so every service and view model
        // registered there is already available to the main window.
        var mainWindow = new Views.MainApplicationView();
        mainWindow.Show();

        MainWindow = mainWindow;
        mainWindow.Activate();

        // The splash window can only be closed through its own thread's dispatcher, because WPF
        // objects are bound to the thread that created them.
        var splashScreenThreadDispatcher = Dispatcher.FromThread(splashScreenThread);

        // The close and the shutdown are both queued at Background priority, so the window closes
        // first. The shutdown then ends Dispatcher.Run and lets the thread exit.
        splashScreenThreadDispatcher.BeginInvoke(DispatcherPriority.Background, () =>
        {
            splashScreen.Close();
        });

        splashScreenThreadDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);

        // Waits for the splash thread to finish before handing over to the base class.
        splashScreenThread.Join();

        base.OnStartup(e);
    }

    /// <summary>
    /// Shows the login dialog as a modal window bound to a new LoginWindowViewModel, then asks the
    /// registered MenuViewModel to refresh its upgrade-license visibility. It is passed to
    /// TelemetryOfflineNotificationProvider as a callback and relies on MenuViewModel having been
    /// registered during InitAppDependencies.
    /// </summary>
    internal static void ShowLoginWindow()
    {
        var viewModel = new LoginWindowViewModel();

        _ = WindowManager.CreateWindow<Views.LoginWindow>(viewModel, isModal: true);

        viewModel.ShowModalWindow();

        DependencyManager.Find<MenuViewModel>()
            .RefereshUpgradeLicenseVisible();
    }

    /// <summary>
    /// Runs the start-up registrations as concurrent tasks and waits for all of them with
    /// Task.WaitAll. Because the tasks run in parallel, any ordering need between them has to be
    /// expressed with an explicit wait, as the settings task does with lookupConfigTask.
    /// </summary>
    private void InitAppDependencies()
    {
        // Kept in a variable, unlike the other tasks, so the settings task can wait on it as well
        // as being part of the WaitAll list.
        var lookupConfigTask = InitAsync(DependencyManager.Register<Config.CellValueLookupConfig>);

        Task.WaitAll(new List<Task>
        {
            InitAsync(() => Environment.SetEnvironmentVariable("MpHome", AppDomain.CurrentDomain.BaseDirectory)),

            InitAsync(() => Logging.Logger.Configure("mp", Assembly.GetEntryAssembly().GetName().Version)),

            InitAsync(() =>
            {
                AppTempDirManager.CreateTempDirs();
                AppTempDirManager.ClearTempDirs();
            }),

            lookupConfigTask, // Make sure this is registered before MpAppSettings because its needed in MpAppSettings constructor

            InitAsync(() =>
            {
                // Blocks this pool thread until CellValueLookupConfig is registered. Without the
                // wait, MpAppSettingsConfig could be constructed first, since all tasks start at
                // once.
                lookupConfigTask.Wait();

                var settings = new MpAppSettingsConfig();

                DependencyManager.Register(settings);
                // Done in the same task right after settings exists, because both template
                // managers take their paths from it.
                DependencyManager.Register(new TemplateManager(settings.AppTemplatePath, settings.UserTemplatePath));
                DependencyManager.Register(new TemplateConfigManager(settings.UserTemplatePath));
                DependencyManager.Register(new TemplateService());
                DependencyManager.Register(new RecentlyOpenedFileManager());
                DependencyManager.Register(new MenuViewModel());

                // The block below moves signing values from the app settings into SigningSettings.
                // The condition needs the app settings to hold a signing method and
                // SigningSettings to hold none. Example: app settings method set and
                // SigningSettings method empty, so each value is copied, removed from the app
                // settings, and both are saved. Once SigningSettings has a method, the block is
                // skipped.
                var signSettings = new Signature.SigningSettings();

                if (settings.SelectedSigningMethod.IsNotEmpty() && signSettings.SelectedSigningMethod.IsEmpty())
                {
                    signSettings.CertificatePath = settings.CertificatePath;
                    signSettings.TimeStampServerUrl = settings.TimeStampServerUrl;
                    signSettings.EnableSigning = settings.EnableSigning;
                    signSettings.SelectedSigningMethod = settings.SelectedSigningMethod;
                    signSettings.CertificateThumbprint = settings.CertificateThumbprint;
                    signSettings.TrustedSigningEndpoint = settings.TrustedSigningEndpoint;
                    signSettings.TrustedSigningAccountName = settings.TrustedSigningAccountName;
                    signSettings.TrustedSigningCertProfileName = settings.TrustedSigningCertProfileName;
                    signSettings.TrustedSigningCorrelationId = settings.TrustedSigningCorrelationId;
                    settings.Remove(nameof(settings.CertificatePath));
                    settings.Remove(nameof(settings.TimeStampServerUrl));
                    settings.Remove(nameof(settings.EnableSigning));
                    settings.Remove(nameof(settings.SelectedSigningMethod));
                    settings.Remove(nameof(settings.CertificateThumbprint));
                    settings.Remove(nameof(settings.TrustedSigningEndpoint));
                    settings.Remove(nameof(settings.TrustedSigningAccountName));
                    settings.Remove(nameof(settings.TrustedSigningAccountName));
                    settings.Remove(nameof(settings.TrustedSigningCertProfileName));
                    settings.Remove(nameof(settings.TrustedSigningCorrelationId));

                    settings.Save(true, false);
                    signSettings.Save(true, false);
                }

                // Registered whether or not the values were moved.
                DependencyManager.Register(signSettings);
            }),
            InitAsync(DependencyManager.Register<Support.SupportSettings>), // Must be before OpenSupportCaseViewModel
            InitAsync(Database.Config.AppConfigManager.Initialize), // Get project settings from file
            InitAsync(() => _ = PredefinedReferenceConfig.Default), // Initialize PredefinedReferenceConfig

            InitAsync(InitializeAvalonEditHighlighting), // Initialize Avalon Edits
            InitAsync(() =>
            {
                // Registered before LoadEventListeners runs, so the manager is already findable
                // through DependencyManager while the listeners load.
                var applicationEventManager = new ApplicationEventManager();
                DependencyManager.Register(applicationEventManager);
                EventListenerAssemblies.ForEach(assemblyName => applicationEventManager.LoadEventListeners(assemblyName));
            }),

            InitAsync(() =>
            {
                var licenseManager = new LicenseManager("SelraTix",
                    Assembly.GetExecutingAssembly().GetName().Version,
                    "SelraTix.Resources.SelraTix.cer")
                {
                };
                
                DependencyManager.Register(licenseManager);

                // A license file in the application-data path takes precedence. Otherwise the base
                // license file is validated.
                if (File.Exists(MpFilesAndDirectories.AppDataLicensePath))
                {
                    licenseManager.ValidateFromFile(MpFilesAndDirectories.AppDataLicensePath);
                }
                else
                {
                    licenseManager.ValidateFromFile(MpFilesAndDirectories.BaseLicenseFilePath);
                }

                // Read from telemetry.config. Its connection string, control URL and subscription
                // key feed the low-level provider, while the notification provider gets the
                // license manager and ShowLoginWindow as its callback.
                var telemetrySettings = new SelraTix.Suite.Telemetry.TelemetrySettings("telemetry.config");

                var telemetryProvider = new SelraTix.Telemetry.TelemetryProvider(telemetrySettings.ConnectionString, telemetrySettings.ControlUrl, telemetrySettings.SubscriptionKey);

                var notificationProvider = new TelemetryOfflineNotificationProvider(licenseManager, "SelraTix", ShowLoginWindow);

                // Two types named TelemetryProvider are used here, from different namespaces. The
                // registered one is the SelraTix.Suite.Telemetry type that combines the settings
                // with both providers.
                var telemetryManager = new SelraTix.Suite.Telemetry.TelemetryProvider(telemetrySettings, telemetryProvider, notificationProvider);

                DependencyManager.Register(telemetryManager);


            }),

            InitAsync(true, () =>
            {
                // This is the only block started with onUI set to true. Its registrations, view
                // models included, therefore run through the synchronization context of the thread
                // that called InitAppDependencies rather than on the thread pool.
                DependencyManager.Register<ProcessManager>();
                DependencyManager.Register<Services.Registry.RegistryImportExportService>();
                DependencyManager.Register<OpenMsiService>();
                DependencyManager.Register<OpenMsiWithProcessService>();

                DependencyManager.Register<OpenMstService>();
                DependencyManager.Register<OpenMstWithProcessService>();

                DependencyManager.Register<OpenMsiAndMstService>();
                DependencyManager.Register<OpenMsiAndMstWithProcessService>();
                DependencyManager.Register<ApplyMstService>();

                DependencyManager.Register<OpenMspService>();
                DependencyManager.Register<OpenMspWithProcessService>();

                DependencyManager.Register<OpenFileServiceDelegate>();


                DependencyManager.Register<FormattedTypeParsingService>();
                DependencyManager.Register<AppSearchService>();

                DependencyManager.Register<NewMsiService>();

                DependencyManager.Register<TextSearchService>();
                DependencyManager.Register<Msi.Builder.FileImportService>();
                DependencyManager.Register<ResponseTransformService>();

                DependencyManager.Register<ComponentInFeatureDropProvider>();
                DependencyManager.Register<FeatureInFeatureDropProvider>();
                
                DependencyManager.Register<FeatureInRootDropProvider>();

                DependencyManager.Register<FileInComponentDropProvider>();
                DependencyManager.Register<FilesInComponentDropProvider>();

                DependencyManager.Register<FileInFilesDropProvider>();
                DependencyManager.Register<FilesInFilesDropProvider>();

                DependencyManager.Register<FilePathsDropProvider>();

                DependencyManager.Register<RegistryInComponentDropProvider>();
                DependencyManager.Register<RegistriesInComponentDropProvider>();

                DependencyManager.Register<RegistryInRegistriesDropProvider>();
                DependencyManager.Register<RegistriesInRegistriesDropProvider>();

                DependencyManager.Register<Msi.Builder.CustomActionService>();

                DependencyManager.Register(new UI.Common.CommonViewModelActions());

                // ViewModels
                DependencyManager.Register<MainApplicationViewModel>();

                DependencyManager.Register<DirectoryTree>();
                DependencyManager.Register<UI.AdvancedEditor.AdvancedEditorViewModel>();
                DependencyManager.Register<EditorViewModel>();
                DependencyManager.Register<TableEditorViewModel>();
                DependencyManager.Register<TableReferenceTrackingViewModel>();

                // The Status bar
                DependencyManager.Register<SelraTix.ViewModels.GenericStatusBarViewModel>();

                DependencyManager.Register<FileEditorViewModel>();
                DependencyManager.Register<RegistryEditorViewModel>();
                DependencyManager.Register<FeatureOverviewViewModel>();
                DependencyManager.Register<SearchResultViewModel>();
                DependencyManager.Register<FindAndReplaceViewModel>();
                DependencyManager.Register<EnvironmentVariablesEditorViewModel>();
                DependencyManager.Register<ServiceEditorViewModel>();
                DependencyManager.Register<ServiceControlEditorViewModel>();
                DependencyManager.Register<ShortcutEditorViewModel>();
                DependencyManager.Register<AppSearchEditorViewModel>();
                DependencyManager.Register<GeneralInformationViewModel>();
                DependencyManager.Register<SummaryInformationViewModel>();
                DependencyManager.Register<UninstallOrChangeProgramsViewModel>();
                DependencyManager.Register<UpgradeEditorViewModel>();
                DependencyManager.Register<CustomActionsEditorViewModel>();
                DependencyManager.Register<TemplateEditorViewModel>();
                DependencyManager.Register<AddTemplatePropertyViewModel>();
                DependencyManager.Register<AddTemplateRegistryViewModel>();
                DependencyManager.Register<AddTemplateCustomActionViewModel>();
                DependencyManager.Register<MergeModuleEditorViewModel>();
                DependencyManager.Register<UI.InstallExecuteSequence.InstallExecuteSequenceEditorViewModel>();
                DependencyManager.Register<ICEValidationTableViewModel>();
                DependencyManager.Register<FileExtensionEditorViewModel>();
                DependencyManager.Register<IniFileEditorViewModel>();
                DependencyManager.Register<KeyBindingViewModel>();
                DependencyManager.Register<CascadeActionViewModel>();
                DependencyManager.Register<LicenseKeyViewModel>();
                DependencyManager.Register<ODBCDataSourceEditorViewModel>();
                DependencyManager.Register<ODBCDriverEditorViewModel>();
                DependencyManager.Register<PropertyEditorViewModel>();
                DependencyManager.Register<WarningIndicatorViewModel>();
                // Receives the product name and the three-part version built by
                // GetAssemblyVersion.
                DependencyManager.Register(new AboutViewModel("SelraTix", GetAssemblyVersion()));
                DependencyManager.Register<FileFlyoutController>();
                DependencyManager.Register<RegistryFlyoutController>();

                DependencyManager.Register<NullValueConverter>();
                DependencyManager.Register<BinaryToStringConverter>();

                DependencyManager.Register<MsiTargetPathValueResolver>();
                DependencyManager.Register<DiskTargetPathValueResolver>();
                DependencyManager.Register<PropertyValueResolver>();
                DependencyManager.Register<RegistryPathResolver>();
                DependencyManager.Register<ComponentKeyPathResolver>();
                DependencyManager.Register<FilesUnderComponentSelectedResolver>();
                DependencyManager.Register<ODBCDataSourceSelectedResolver>();
                DependencyManager.Register<RegistriesUnderComponentSelectedResolver>();
                DependencyManager.Register<FilesUnderComponentSelector>();
                DependencyManager.Register<RegistriesUnderComponentSelector>();

                DependencyManager.Register<ClipboardMonitor>();
            })
        }.ToArray());
    }

    /// <summary>
    /// Shorthand for InitAsync(false, action), which runs the action on the thread pool.
    /// </summary>
    private Task InitAsync(Action action)
    {
        return InitAsync(false, action);
    }

    /// <summary>
    /// Returns an already started task. With onUI, the action is queued to a scheduler built from
    /// the synchronization context current at this call; otherwise Task.Run puts it on the thread
    /// pool. TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException when
    /// the calling thread has no synchronization context, so the onUI path has to be called from
    /// the UI thread.
    /// </summary>
    private Task InitAsync(bool onUI, Action action)
    {
        if (onUI)
        {
            return Task.Factory.StartNew(action,
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        return Task.Run(action);
    }

    private string GetAssemblyVersion()
    {
        var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;

        return assemblyVersion.Major + "." + assemblyVersion.Minor + "." + assemblyVersion.Build;
    }

    /// <summary>
    /// Loads four syntax definitions embedded in the assembly that contains MainApplicationView.
    /// Each is registered with AvalonEdit's shared HighlightingManager under a display name and
    /// file extension: VBScript for .vbs, Ini File for .ini, Registry for .reg and PowerShell for
    /// .ps1. It runs as a start-up task, so a missing resource throws InvalidOperationException and
    /// start-up ends through the error path in OnStartup.
    /// </summary>
    private void InitializeAvalonEditHighlighting()
    {
        using (Stream s = typeof(Views.MainApplicationView).Assembly.GetManifestResourceStream("SelraTix.VBScript.xshd"))
        {
            // GetManifestResourceStream returns null rather than throwing when no resource matches
            // the name, hence the explicit check.
            if (s == null)
            {
                throw new InvalidOperationException("Could not find embedded resource");
            }

            using (XmlReader reader = new XmlTextReader(s))
            {
                // Passing HighlightingManager.Instance as the resolver lets this definition refer
                // to other registered highlightings by name.
                var mHighlighting = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(reader, ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance);
                ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance.RegisterHighlighting("VBScript", new[] { ".vbs" }, mHighlighting);
            }
        }

        using (Stream s = typeof(Views.MainApplicationView).Assembly.GetManifestResourceStream("SelraTix.IniFile.xshd"))
        {
            if (s == null)
            {
                throw new InvalidOperationException("Could not find embedded resource");
            }

            using (XmlReader reader = new XmlTextReader(s))
            {
                var mHighlighting = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(reader, ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance);
                ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance.RegisterHighlighting("Ini File", new[] { ".ini" }, mHighlighting);
            }
        }

        using (Stream s = typeof(Views.MainApplicationView).Assembly.GetManifestResourceStream("SelraTix.Registry.xshd"))
        {
            if (s == null)
            {
                throw new InvalidOperationException("Could not find embedded resource");
            }

            using (XmlReader reader = new XmlTextReader(s))
            {
                var mHighlighting = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(reader, ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance);
                ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance.RegisterHighlighting("Registry", new[] { ".reg" }, mHighlighting);
            }
        }

        using (Stream s = typeof(Views.MainApplicationView).Assembly.GetManifestResourceStream("SelraTix.PowerShell.xshd"))
        {
            if (s == null)
            {
                throw new InvalidOperationException("Could not find embedded resource");
            }

            using (XmlReader reader = new XmlTextReader(s))
            {
                var mHighlighting = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(reader, ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance);
                ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance.RegisterHighlighting("PowerShell", [".ps1"], mHighlighting);
            }
        }
    }

    /// <summary>
    /// async void because this is an event handler. Setting Handled to true stops WPF from ending
    /// the application for this exception. The handler returns to the dispatcher at the await, and
    /// the continuation restores the windows later.
    /// </summary>
    private async void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        e.Handled = true;

        // AppRuntimeException instances are not logged here; every other exception is logged
        // together with its message.
        if (e.Exception is not AppRuntimeException)
        {
            Logger.Error("Internal system error: " + e.Exception.Message, e.Exception);
        }

        // Registered here, when the first exception occurs, rather than at start-up.
        if (DependencyManager.Find<ExceptionHandler>() == null)
        {
            // ExceptionHandler is registered on the first exception only; later exceptions find
            // the existing instance.
            DependencyManager.Register<ExceptionHandler>();
        }

        // Hide all open windows because this pop-up should be modal,
        // because the user can not do anything with the app, when this type of exception is shown.
        var windowsToHide = WindowManager.GetWindows().OfType<Window>().Except(WindowManager.GetMainWindow())
            .Where(x => x.DataContext is IWindowViewModel)
            .Select(x => x.DataContext).Cast<IWindowViewModel>();

        // windowsToHide is a deferred LINQ query, so this loop and the one in the continuation
        // each evaluate WindowManager.GetWindows() when they run. The query includes only windows
        // outside what GetMainWindow returns whose DataContext implements IWindowViewModel.
        foreach (var window in windowsToHide)
        {
            window.HideWindow();
        }

        // The continuation runs on the UI synchronization context once Handle completes, whether
        // it succeeded or failed, because TaskContinuationOptions.None does not filter on outcome.
        await DependencyManager.Find<ExceptionHandler>().Handle(e.Exception)
            .ContinueWith((task) =>
            {
                foreach (var window in windowsToHide)
                {
                    // Each window comes back the way it was shown: modal ones through
                    // ShowModalWindow, the rest through ShowWindow.
                    if (window.IsModal)
                    {
                        window.ShowModalWindow();
                    }
                    else
                    {
                        window.ShowWindow();
                    }
                }
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
    }
}
