/*
 * Starts the WinUI application. At launch it sets the invariant culture, configures logging with
 * the entry assembly's version and loads the native WIM library. It then registers settings,
 * licensing, services, commands, page view models and dialogs, builds the container into
 * Ioc.Default, and resolves and shows the main window. The dialog manager and the UI dispatcher
 * are factories over the shared WindowProvider, so they reach the window only when first resolved.
 * Unhandled exceptions are logged, reported in an error dialog when the window is ready, and end
 * the application.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.UI.Xaml;
using SelraTix.Toolbox.Config;
using SelraTix.Logging;
using ManagedWimLib;
using SelraTix.Commons;
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.Toolbox.UI.MainMenu;
using SelraTix.WinUI.Commons.Navigation;
using SelraTix.WinUI.Commons;
using SelraTix.Toolbox.UI;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.Toolbox.UI.Intune;
using SelraTix.Toolbox.UI.Settings;
using SelraTix.Toolbox.UI.PMPC;
using Microsoft.UI.Dispatching;
using System.Threading;
using SelraTix.WinUI.Commons.Commands;
using SelraTix.Toolbox.UI.Detection;
using SelraTix.Licensing;
using SelraTix.Suite.Telemetry;
using SelraTix.Intune.Config;
using SelraTix.AppLibrary;
using pmpc.appcatbroker.sdk.Extensions;

namespace SelraTix.Toolbox;

public partial class App : Application
{
    public App()
    {
        // The profile root must be set before StartProfile. The JIT profile is recorded under the
        // app data directory and used on later starts to compile methods ahead on background
        // threads. Starting it before InitializeComponent lets XAML loading benefit too.
        System.Runtime.ProfileOptimization.SetProfileRoot(MptAppSettings.AppDataDir);
        System.Runtime.ProfileOptimization.StartProfile("mpt.jit.profile");

        this.InitializeComponent();
    }

    /// <summary>
    /// Assigned once in OnLaunched. The exception handler checks it for null because an error can
    /// occur before it is set.
    /// </summary>
    public static MainWindow Window { get; private set; }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        CultureInfoExtensions.ConfigureAsInvariant();

        // The same version value goes to the log configuration and to the license manager.
        var v = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
        Logger.Configure(logFileName: "mpt", version: v);

        // Subscribed only after the logger is configured, so the handler can always log.
        this.UnhandledException += App_UnhandledException;

        var nativeDll = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "runtimes", "win-x64", "native", "libwim-15.dll");
        var fallbackNativeDll = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libwim-15.dll");

        // Prefers the runtime-specific native path, then the base directory. If neither file
        // exists, GlobalInit is not called here.
        if (File.Exists(nativeDll))
        {
            Wim.GlobalInit(nativeDll);
        }
        else if (File.Exists(fallbackNativeDll))
        {
            Wim.GlobalInit(fallbackNativeDll);
        }

        var services = new ServiceCollection();

        //configuration
        services.AddSingleton<MptAppSettings>();
        services.AddSingleton<IntuneSettings>();
        services.AddSingleton<PMPCSettings>();

        // Built eagerly from the product name, the version and an embedded certificate resource
        // name, then registered as that same instance.
        var licenseManager = new LicenseManager("SelraTix", v, "SelraTix.Toolbox.Resources.SelraTix.cer");
        services.AddSingleton<LicenseManager>(licenseManager);

        services.AddSingleton<Intune.IIntunewinFileBuilder, Intune.MicrosoftWin32PrepToolIntunewinFileBuilder>();
        services.AddSingleton<Windows.Management.Deployment.PackageManager, Windows.Management.Deployment.PackageManager>();
        services.AddSingleton<WindowProvider<MainWindow>>();


        services.AddSingleton<IWindowManager, WindowManager<MainWindow>>();
       // Maps each edited data or view model type to the dialog type shown for it. A type missing
       // from this table has no dialog entry in the registry.
       services.AddSingleton<IDialogManager>(sp => new DialogManager<MainWindow>(windowProvider: sp.GetService<WindowProvider<MainWindow>>(), dialogRegistry: new Dictionary<Type, TypeDescriptor>()
        {
            { typeof(IntuneAppTemplate), new TypeDescriptor(typeof(EditIntuneAppTemplateDialog)) },
            { typeof(ActivateLicenseViewModel), new TypeDescriptor(typeof(ActivateLicenseDialog)) },
            { typeof(IntuneConnectionSettingsViewModel), new TypeDescriptor(typeof(EditIntuneConnectionSettingsDialog)) },
            { typeof(IntuneUploadSettingsViewModel), new TypeDescriptor(typeof(EditIntuneUploadSettingsDialog)) },
            { typeof(IntuneTenantEdit), new TypeDescriptor(typeof(EditIntuneTenant)) },
            { typeof(IntuneAppGroupSelection), new TypeDescriptor(typeof(EditIntuneAppGroupSelectionDialog)) },
            { typeof(IntuneAppGeneralInfo), new TypeDescriptor(typeof(EditIntuneAppGeneralInfoDialog)) },
            { typeof(PMPCAppGeneralInfo), new TypeDescriptor(typeof(EditPMPCAppGeneralInfoDialog)) },
            { typeof(PMPCAppDeployment), new TypeDescriptor(typeof(EditPMPCAppDeploymentDialog)) },
            { typeof(PMPCAppDetection), new TypeDescriptor(typeof(EditPMPCAppDetectionDialog)) },
            { typeof(PMPCAppAdditionalInformation), new TypeDescriptor(typeof(EditPMPCAppAdditionalInformationDialog)) },
            { typeof(IntuneAppDeploymentCommandLines), new TypeDescriptor(typeof(EditIntuneAppDeploymentCommandLinesDialog)) },
            { typeof(IntuneAppDeploymentRequirements), new TypeDescriptor(typeof(EditIntuneAppDeploymentRequirementsDialog)) },
            { typeof(IntuneAppAdditionalInformation), new TypeDescriptor(typeof(EditIntuneAppAdditionalInformationDialog)) },
            { typeof(MsiDetectionRule), new TypeDescriptor(typeof(EditMsiDetectionRuleDialog)) },
            { typeof(RegistryDetectionRule), new TypeDescriptor(typeof(EditRegistryDetectionRuleDialog)) },
            { typeof(FileDetectionRule), new TypeDescriptor(typeof(EditFileDetectionRuleDialog)) },
            { typeof(ScriptDetectionRule), new TypeDescriptor(typeof(EditScriptDetectionRuleDialog)) }
        }));

        // The factory runs on first resolve, not at registration, and takes the dispatcher queue
        // of whatever window the provider returns at that moment.
        // The installed-apps scan matches apps against the app library.
        services.AddMpAppLibrary();

        services.AddSingleton<IUIDispatcher>(sp => new UIDispatcher(
            sp.GetService<WindowProvider<MainWindow>>().Provide().DispatcherQueue));

        //main menu navigation and view models
        services.AddSingleton<INavigationService, MainMenuNavigationService>();

        //commands
        services.AddSingleton<HyperlinkCommands>();
        services.AddSingleton<ClipboardCommands>();

        //pages
        services.AddSingleton<UI.InstalledApps.InstalledAppsPageViewModel>();
        // Registered as singletons, so the container hands out one instance of each page view
        // model for the app's lifetime. ActivateLicenseViewModel below is transient instead, and
        // each resolve gets a new one.
        services.AddSingleton<UI.Intune.IntunePageViewModel>();
        services.AddSingleton<UI.Intune.IntuneWinFileConverterPageViewModel>();
        services.AddSingleton<UI.Intune.IntuneConvertViewModel>();
        services.AddSingleton<UI.Intune.IntuneExtractViewModel>();
        services.AddSingleton<UI.WIM.WimFileConverterPageViewModel>();
        services.AddSingleton<UI.WIM.WimConvertViewModel>();
        services.AddSingleton<UI.WIM.WimExtractViewModel>();
        services.AddSingleton<UI.Settings.SettingsPageViewModel>();
        services.AddSingleton<AboutAppViewModel>();
        services.AddSingleton<IntuneConnectionSettingsViewModel>();
        services.AddSingleton<IntuneSharedDefaultValuesViewModel>();
        services.AddSingleton<IntuneUploadSettingsViewModel>();
        services.AddSingleton<PMPCPageViewModel>();

        // dialogs 
        services.AddTransient<ActivateLicenseViewModel>();

        // AppCat broker SDK wiring
        services.AddSingleton<IPMPCTenantFactory, PMPCTenantFactory>();

        // MPTS Telemetry
        // Resolve bundled telemetry.config: primary location next to exe, fallback for legacy deployments
        var bundledConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "telemetry.config");
        var legacyConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "telemetry.config");
        // Checks next to the executable first, then one directory up. If neither file exists, the
        // bare file name is passed on unchanged.
        if (File.Exists(bundledConfigPath))
            services.AddTelemetry(bundledConfigPath);
        else if (File.Exists(legacyConfigPath))
            services.AddTelemetry(legacyConfigPath);
        else
            services.AddTelemetry("telemetry.config");

        // pmpc.json is not optional, so Build throws if it is missing from the base directory, and
        // launch stops before the window is created. With reload off, the file is read once.
        var pmpcConfiguration = new ConfigurationBuilder()
            .SetBasePath(AppDomain.CurrentDomain.BaseDirectory)
            .AddJsonFile("pmpc.json", optional: false, reloadOnChange: false)
            .Build();

        // Registered as the container's IConfiguration before the AppCat broker SDK is added.
        services.AddSingleton<IConfiguration>(pmpcConfiguration);
        services.AddAppCatBrokerSdk();

        // Only registrations made before this line are in the provider. From here on, everything
        // is resolved through Ioc.Default.
        Ioc.Default.ConfigureServices(services.BuildServiceProvider());

        var mptSettings = Ioc.Default.GetService<MptAppSettings>();
        Window = Ioc.Default.GetService<WindowProvider<MainWindow>>().Provide();
        // The callback runs later on the window's dispatcher thread. It installs a context
        // wrapping that DispatcherQueue as the current synchronization context for code that runs
        // there afterwards.
        Window.DispatcherQueue.TryEnqueue(() =>
        {
            SynchronizationContext.SetSynchronizationContext(
                    new SynchronizationContextFixup(Window.DispatcherQueue)
                );
        });

        Window.Activate();

        // Placement runs after activation and uses the UI section of the app settings.
        WindowStartupPositionManager.Setup(window: Window, settings: mptSettings.UI);
    }

    /// <summary>
    /// The handler is async void because it is an event handler. Setting Handled lets it await the
    /// error dialog before it calls Exit itself.
    /// </summary>
    private async void App_UnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
    {
        e.Handled = true;

        Logger.Error("Internal system error: " + e.Exception.Message, e.Exception);

        var dialogManager = Ioc.Default.GetService<IDialogManager>();
        // Shows the dialog only when the manager resolves, the window exists and its root frame is
        // loaded. For example, an exception thrown in OnLaunched before Window is assigned leaves
        // Window null, so the error is only logged and the app exits.
        if(dialogManager != null && Window != null && Window.RootFrame.IsLoaded)
        {
            await dialogManager.ShowErrorAsync("An unexpected error occurred while performing the last operation. If the problem continues to persist, please contact support@selratix.com");
        }

        // Reached on every path, with or without the dialog, so no exception lets the app keep
        // running.
        this.Exit();
    }
}
