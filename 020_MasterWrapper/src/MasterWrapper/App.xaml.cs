/*
 * Starts the WinUI desktop application. The constructor turns on JIT profile recording and loads
 * the XAML, and OnLaunched does the rest of startup in a fixed order. OnLaunched first registers
 * every service, view model, window and dialog mapping in one ServiceCollection and builds it into
 * the Ioc.Default container. Only then does it validate a license file, configure signing tool
 * binaries and construct a few view models, while the snippets migration runs alongside and is
 * awaited just before the main window is created and shown. Unhandled XAML exceptions are marked
 * handled and passed to the single ExceptionHandler held by the App.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Kiota.Abstractions.Authentication;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Logging;
using SelraTix.Signature;
using SelraTix.Suite.Telemetry;
using SelraTix.Telemetry;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Commands;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Controls;
using MasterWrapper.Base;
using MasterWrapper.Snippets;
using MasterWrapper.Services;
using MasterWrapper.Templates;
using MasterWrapper.UI;
using MasterWrapper.UI.Blueprints;
using MasterWrapper.UI.ScriptExplorer;
using MasterWrapper.UI.ScriptExplorer.QuickActions;
using MasterWrapper.UI.ScriptEditor;
using MasterWrapper.UI.Config;
using MasterWrapper.UI.TitleBar;
using MasterWrapper.UI.Navigation;
using MasterWrapper.UI.Startup;
using MasterWrapper.UI.General;
using MasterWrapper.UI.MainActions;
using MasterWrapper.UI.MainMenu;
using MasterWrapper.UI.PreActions;
using MasterWrapper.UI.PostActions;
using MasterWrapper.UI.Processes;
using MasterWrapper.UI.PsadtDocs;
using MasterWrapper.UI.Settings;
using MasterWrapper.UI.Upgrade;
using MasterWrapper.UI.DigitalSignature;
using MasterWrapper.UI.PowerShell;
using MasterWrapper.UI.Progress;
using MasterWrapper.UI.Templates;
using MasterWrapper.UI.Help;
using MasterWrapper.UI.Detection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using SelraTix.Blueprints.Api;
using System.Runtime;

namespace MasterWrapper
{
    public partial class App : Application
    {
        /// <summary>
        /// Created with the App instance, so it already exists when OnLaunched subscribes
        /// App_UnhandledException and any later exception reaches the same handler.
        /// </summary>
        private readonly ExceptionHandler _exceptionHandler = new();

        public App()
        {
            // ProfileOptimization records which methods get JIT-compiled into a profile file under
            // the user data directory, and later launches use that profile to compile those
            // methods on background threads. The root must be set before StartProfile, and both
            // run before InitializeComponent so the XAML loading is part of the recorded profile.
            ProfileOptimization.SetProfileRoot(MwAppSettings.UserDataDirectory);
            ProfileOptimization.StartProfile("mw.jit.profile");
            InitializeComponent();
        }

        /// <summary>
        /// Assigned once, near the end of OnLaunched, from the main window provider; it stays null
        /// until then, including while the snippets migration is being awaited.
        /// </summary>
        public static MainWindow Window { get; private set; }

        /// <summary>
        /// async void because the framework override returns void; at the await on the migration
        /// task, control returns to the framework before the window is created, and any exception
        /// after that point is not returned to the caller.
        /// </summary>
        protected async override void OnLaunched(LaunchActivatedEventArgs args)
        {
            // Subscribed before anything else so that failures in the rest of startup still go
            // through the shared handler.
            UnhandledException += App_UnhandledException;
            CultureInfoExtensions.ConfigureAsInvariant();
            // This one version object feeds the app info, the logger and the license manager
            // factory, so all three report the same value.
            var version = Assembly.GetEntryAssembly().GetName().Version;
            var appInfo = new MwAppInfo("Master Wrapper", version);

            Logger.Configure("mw", version);

            // Nothing registered below can be resolved until this collection is built and handed
            // to Ioc.Default further down.
            var services = new ServiceCollection();

            services.AddSingleton(appInfo);

            // The templates settings object is created by hand because the app settings
            // constructor needs it, and that same instance is then registered, so both singletons
            // share one templates settings object.
            TemplatesSettings templatesSettings = new();
            MwAppSettings appSettings = new(templatesSettings);

            services.AddSingleton(appSettings);
            services.AddSingleton(templatesSettings);
            services.AddSingleton<SigningSettings>();
            services.AddSingleton<MwFilesAndDirectories>();
            // The factory runs only on first resolution, which is the Ioc.Default lookup after the
            // container is built; the third argument names the embedded certificate resource the
            // license manager is given.
            services.AddSingleton<LicenseManager>(p => new LicenseManager("Master Wrapper", version, "MasterWrapper.Resources.SelraTix.cer"));

            // Both actions are registered under one interface: resolving
            // IEnumerable<IOpenDatabaseAction> yields both in registration order, while resolving
            // a single IOpenDatabaseAction yields only the last one, the MST action.
            services.AddSingleton<IOpenDatabaseAction, OpenMsiAction>();
            services.AddSingleton<IOpenDatabaseAction, OpenMstAction>();
            services.AddSingleton<OpenDatabaseService>();

            // Eight builders share the IExecuteInstallerCommandBuilder interface; an IEnumerable
            // of it is yielded in the order listed here, MSI first and AppX bundle last.
            services.AddSingleton<ExecuteInstallerCommandBuilderLocator>();
            services.AddSingleton<IExecuteInstallerCommandBuilder, MsiExecuteInstallerCommandBuilder>();
            services.AddSingleton<IExecuteInstallerCommandBuilder, MstExecuteInstallerCommandBuilder>();
            services.AddSingleton<IExecuteInstallerCommandBuilder, MspExecuteInstallerCommandBuilder>();
            services.AddSingleton<IExecuteInstallerCommandBuilder, ExeExecuteInstallerCommandBuilder>();
            services.AddSingleton<IExecuteInstallerCommandBuilder, AppXExecuteInstallerCommandBuilder>();
            services.AddSingleton<IExecuteInstallerCommandBuilder, MsixExecuteInstallerCommandBuilder>();
            services.AddSingleton<IExecuteInstallerCommandBuilder, MsixBundleExecuteInstallerCommandBuilder>();
            services.AddSingleton<IExecuteInstallerCommandBuilder, AppXBundleExecuteInstallerCommandBuilder>();

            services.AddSingleton<SnippetsManager>();

            // One provider per window type; the main window provider is shared by the main window
            // manager, the main dialog manager and the window creation at the end of OnLaunched,
            // so all of them refer to one window.
            services.AddSingleton<WindowProvider<MainWindow>>();
            services.AddSingleton<WindowProvider<ScriptExplorerWindow>>();
            services.AddSingleton<WindowProvider<UI.Blueprints.BlueprintsWindow>>();
            services.AddSingleton<WindowProvider<PsadtDocsWindow>>();

            services.AddSingleton<IWindowManager, WindowManager<MainWindow>>();
            // Dialogs are chosen by the exact runtime type of the model. Several view models share
            // DataCardEditDialog, and the V3 and V4 filter view models share one filter dialog.
            // The dictionary initializer throws ArgumentException on a duplicate key, so listing a
            // type twice fails the first time this factory runs.
            services.AddSingleton<IDialogManager>(sp =>
            {
                var dialogMap = new Dictionary<Type, TypeDescriptor>
                {
                    { typeof(WebView2RequiredDialogViewModel), new(typeof(WebView2RequiredDialog)) },

                    { typeof(GeneralInfo), new(typeof(EditGeneralInfoDialog)) },

                    { typeof(ActivateLicenseDialogViewModel), new(typeof(UI.Settings.ActivateLicenseDialog)) },
                    { typeof(ProFeatureDialogViewModel), new(typeof(ProFeatureDialog)) },

                    { typeof(RemoveMsiUsingProductCodeViewModel), new(typeof(DataCardEditDialog)) },
                    { typeof(RemoveExeUsingCommandLineViewModel), new(typeof(DataCardEditDialog)) },

                    { typeof(RemoveMsiUsingProductNameGeneralInfoViewModelV3), new(typeof(DataCardEditDialog)) },
                    { typeof(RemoveMsiUsingProductNameGeneralInfoViewModelV4), new(typeof(DataCardEditDialog)) },
                    { typeof(RemoveMsiUsingProductNameFilterViewModelV3), new(typeof(UI.Upgrade.RemoveMsiUsingProductNameFilterDialog)) },
                    { typeof(RemoveMsiUsingProductNameFilterViewModelV4), new(typeof(UI.Upgrade.RemoveMsiUsingProductNameFilterDialog)) },

                    { typeof(TemplateViewModel), new(typeof(DataCardEditDialog)) },
                    { typeof(EditNotesDialogViewModel), new(typeof(EditNotesDialog)) },
                    { typeof(EditInformationUrlDialogViewModel), new(typeof(EditInformationUrlDialog)) },

                    { typeof(EditLogPathDialogViewModel), new(typeof(EditLogPathDialog)) },

                    { typeof(DigitalSignatureViewModel), new(typeof(DataCardEditDialog)) },

                    { typeof(ProgressDialogViewModel), new(typeof(ProgressDialog)) },

                    { typeof(PickColorDialogViewModel), new(typeof(PickColorDialog)) },

                    { typeof(RegistryKeyDetectionMethodViewModel), new(typeof(EditRegistryKeyDetectionMethodDialog)) },

                    { typeof(MsiDetectionRule), new(typeof(EditMsiDetectionRuleDialog)) },
                    { typeof(RegistryDetectionRule), new(typeof(EditRegistryDetectionRuleDialog)) },
                    { typeof(FileDetectionRule), new(typeof(EditFileDetectionRuleDialog)) },
                    { typeof(ScriptDetectionRule), new(typeof(EditScriptDetectionRuleDialog)) },

                    { typeof(global::MasterWrapper.UI.Processes.Process), new(typeof(EditProcessDialog)) },
                };

                // The provider passed here is the singleton registered earlier, so dialogs from
                // this manager belong to the main window.
                return new DialogManager<MainWindow>(sp.GetService<WindowProvider<MainWindow>>(), dialogMap);
            });

            // Each secondary window gets its own manager under a string key; consumers must ask
            // for exactly these keys, because the unkeyed IWindowManager is the main window's one.
            services.AddKeyedSingleton<IWindowManager, WindowManager<ScriptExplorerWindow>>("ScriptExplorerWindowManager");
            services.AddKeyedSingleton<IWindowManager, WindowManager<UI.Blueprints.BlueprintsWindow>>("BlueprintsWindowManager");
            services.AddKeyedSingleton<IWindowManager, WindowManager<PsadtDocsWindow>>("PsadtDocsWindowManager");
            // The script explorer has its own smaller map. ProgressDialogViewModel appears here
            // and in the main map, so which window shows a progress dialog depends on which
            // manager is used.
            services.AddKeyedSingleton<IDialogManager>("ScriptExplorerDialogManager", (sp, key) =>
            {
                var dialogMap = new Dictionary<Type, TypeDescriptor>
                {
                    { typeof(EditSnippetDialogViewModel), new(typeof(EditSnippetDialog)) },
                    { typeof(ProgressDialogViewModel), new(typeof(ProgressDialog)) }
                };

                return new DialogManager<ScriptExplorerWindow>(sp.GetService<WindowProvider<ScriptExplorerWindow>>(), dialogMap);
            });
            // Registered as a single singleton, so every consumer shares one project manager
            // instance.
            services.AddSingleton<IAppDeployToolkitProjectManager, AppDeployToolkitProjectManager>();

            // The main window service is registered as its concrete type, while the other two
            // navigation services are reachable only through their keys.
            services.AddSingleton<MainWindowNavigationService>();
            services.AddKeyedSingleton<INavigationService, QuickActionsNavigationService>("QuickActionsNavigationService");
            services.AddKeyedSingleton<INavigationService, PsadtDocsNavigationService>("PsadtDocsNavigationService");

            // Four detection rule factories under one interface, yielded in this order when
            // resolved as an IEnumerable.
            services.AddSingleton<IDetectionRuleFactory, FileDetectionRuleFactory>();
            services.AddSingleton<IDetectionRuleFactory, MsiDetectionRuleFactory>();
            services.AddSingleton<IDetectionRuleFactory, RegistryDetectionRuleFactory>();
            services.AddSingleton<IDetectionRuleFactory, ScriptDetectionRuleFactory>();

            services.AddSingleton<HyperlinkCommands>();
            services.AddSingleton<ClipboardCommands>();

            //MainWindow

            services.AddSingleton<MainWindowViewModel>();

            // Each view model is registered as itself and again as IProjectActionProcessor through
            // a factory that resolves the concrete singleton, so both lookups return one instance.
            // AddSingleton<IProjectActionProcessor, X>() without the factory would build a second,
            // separate instance.
            services.AddSingleton<BlueprintsWindowViewModel>();
            services.AddSingleton<IProjectActionProcessor, BlueprintsWindowViewModel>(p => p.GetService<BlueprintsWindowViewModel>());

            services.AddSingleton<PsadtDocsWindowViewModel>();
            services.AddSingleton<IProjectActionProcessor, PsadtDocsWindowViewModel>(p => p.GetService<PsadtDocsWindowViewModel>());

            services.AddSingleton<StartupPageViewModel>();
            services.AddSingleton<IProjectActionProcessor, StartupPageViewModel>(p => p.GetService<StartupPageViewModel>());

            // MainMenu
            services.AddSingleton<MainMenuPageViewModel>();
            // Resolving IEnumerable<IProjectActionProcessor> returns every view model registered
            // this way, in the order of these lines.
            services.AddSingleton<IProjectActionProcessor, MainMenuPageViewModel>(p => p.GetService<MainMenuPageViewModel>());

            // TitleBar
            services.AddSingleton<TitleBarViewModel>();
            services.AddSingleton<IProjectActionProcessor, TitleBarViewModel>(p => p.GetService<TitleBarViewModel>());

            // General
            services.AddSingleton<GeneralPageViewModel>();
            services.AddSingleton<IProjectActionProcessor, GeneralPageViewModel>(p => p.GetService<GeneralPageViewModel>());

            // Main Actions
            services.AddSingleton<InstallViewModel>();
            services.AddSingleton<IProjectActionProcessor, InstallViewModel>(p => p.GetService<InstallViewModel>());
            services.AddSingleton<UninstallViewModel>();
            services.AddSingleton<IProjectActionProcessor, UninstallViewModel>(p => p.GetService<UninstallViewModel>());
            services.AddSingleton<RepairViewModel>();
            services.AddSingleton<IProjectActionProcessor, RepairViewModel>(p => p.GetService<RepairViewModel>());

            // Processes
            services.AddSingleton<ProcessesViewModel>();
            services.AddSingleton<IProjectActionProcessor, ProcessesViewModel>(p => p.GetService<ProcessesViewModel>());

            // Install - Pre Actions
            services.AddSingleton<PreInstallViewModel>();
            services.AddSingleton<IProjectActionProcessor, PreInstallViewModel>(p => p.GetService<PreInstallViewModel>());
            services.AddSingleton<PreUninstallViewModel>();
            services.AddSingleton<IProjectActionProcessor, PreUninstallViewModel>(p => p.GetService<PreUninstallViewModel>());
            services.AddSingleton<PreRepairViewModel>();
            services.AddSingleton<IProjectActionProcessor, PreRepairViewModel>(p => p.GetService<PreRepairViewModel>());

            // Install - Post Actions
            services.AddSingleton<PostInstallViewModel>();
            services.AddSingleton<IProjectActionProcessor, PostInstallViewModel>(p => p.GetService<PostInstallViewModel>());
            services.AddSingleton<PostUninstallViewModel>();
            services.AddSingleton<IProjectActionProcessor, PostUninstallViewModel>(p => p.GetService<PostUninstallViewModel>());
            services.AddSingleton<PostRepairViewModel>();
            services.AddSingleton<IProjectActionProcessor, PostRepairViewModel>(p => p.GetService<PostRepairViewModel>());

            // Upgrade

            services.AddSingleton<UpgradeViewModel>();
            services.AddSingleton<IProjectActionProcessor, UpgradeViewModel>(p => p.GetService<UpgradeViewModel>());

            // Script
            services.AddSingleton<ScriptEditorViewModel>();
            services.AddSingleton<IProjectActionProcessor, ScriptEditorViewModel>(p => p.GetService<ScriptEditorViewModel>());

            // Config
            services.AddSingleton<ConfigPageViewModel>();
            services.AddSingleton<IProjectActionProcessor, ConfigPageViewModel>(p => p.GetService<ConfigPageViewModel>());

            // Templates
            services.AddSingleton<TemplatesViewModel>();
            services.AddSingleton<IProjectActionProcessor, TemplatesViewModel>(p => p.GetService<TemplatesViewModel>());

            // Digital Signature
            services.AddSingleton<DigitalSignaturePageViewModel>();
            services.AddSingleton<IProjectActionProcessor, DigitalSignaturePageViewModel>(p => p.GetService<DigitalSignaturePageViewModel>());

            // PowerShell Editor
            services.AddSingleton<PowerShellEditorWorkspaceViewModel>();
            services.AddSingleton<IProjectActionProcessor, PowerShellEditorWorkspaceViewModel>(p => p.GetService<PowerShellEditorWorkspaceViewModel>());

            // Settings
            services.AddSingleton<SettingsPageViewModel>();
            services.AddSingleton<AboutAppViewModel>();

            // Script Explorer
            services.AddSingleton<ScriptExplorerWindowViewModel>();
            services.AddSingleton<BuiltInSnippetsPageViewModel>();
            // Same pattern as the project action processors: the searchable interface resolves to
            // the very singleton held under the concrete type.
            services.AddSingleton<ISearchableScriptExplorerViewModel, BuiltInSnippetsPageViewModel>(p => p.GetService<BuiltInSnippetsPageViewModel>());
            services.AddSingleton<UserSnippetsPageViewModel>();
            services.AddSingleton<ISearchableScriptExplorerViewModel, UserSnippetsPageViewModel>(p => p.GetService<UserSnippetsPageViewModel>());
            services.AddSingleton<QuickActionsPageViewModel>();
            services.AddSingleton<ISearchableScriptExplorerViewModel, QuickActionsPageViewModel>(p => p.GetService<QuickActionsPageViewModel>());

            // Transient, so every resolution builds a new view model. The singleton Func below
            // lets code that receives it get a fresh instance on each call instead of one fixed
            // instance injected once.
            services.AddTransient<ActivateLicenseDialogViewModel>();
            services.AddSingleton<Func<ActivateLicenseDialogViewModel>>((sp) =>
            {
                return () => sp.GetRequiredService<ActivateLicenseDialogViewModel>();
            });

            services.AddSingleton<ITelemetryOfflineNotificationProvider, TelemetryOfflineNotificationProvider>();

            // The telemetry config is looked for beside the executable first, then in the parent
            // folder. For a base directory ending in app\bin, the second path is
            // app\bin\..\telemetry.config, which is app\telemetry.config. If neither exists, the
            // bare relative name is passed on.
            var defaultTelemetryConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "telemetry.config");
            var packagedTelemetryConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "telemetry.config");
            if (File.Exists(defaultTelemetryConfig))
            {
                services.AddTelemetry(defaultTelemetryConfig);
            }
            else if (File.Exists(packagedTelemetryConfig))
            {
                services.AddTelemetry(packagedTelemetryConfig);
            }
            else
            {
                services.AddTelemetry("telemetry.config");
            }

            // The API client gets a base address and a factory for its auth provider; the bearer
            // token provider is given the container's LicenseManager singleton.
            services.AddBlueprintsApi("https://blueprints.example/api/v1", sp =>
            {
                return new BaseBearerTokenAuthenticationProvider(new BlueprintAccessTokenProvider(sp.GetRequiredService<LicenseManager>()));
            });

            // Builds the provider and installs it as Ioc.Default, which the toolkit allows only
            // once; every Ioc.Default lookup below depends on this having run.
            Ioc.Default.ConfigureServices(services.BuildServiceProvider());

            // Migrate is started here but awaited only later, so license validation, SignTool
            // setup and view model construction run while it is in progress.
            var snippetsMigration = new SnippetsMigration(MwAppSettings.UserDataDirectory).Migrate();

            // The first resolution, which runs the LicenseManager factory registered above.
            var licenseManager = Ioc.Default.GetService<LicenseManager>();

            // Try user license file first, then the package directory, then the base license file
            var packageLicMigration = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "license.lic");
            // Only one file is validated: the first that exists wins, so a user license file hides
            // the packaged and base files.
            if (File.Exists(appSettings.UserLicenseFile))
            {
                licenseManager.ValidateFromFile(appSettings.UserLicenseFile);
            }
            else if (File.Exists(packageLicMigration))
            {
                licenseManager.ValidateFromFile(packageLicMigration);
            }
            else
            {
                licenseManager.ValidateFromFile(Ioc.Default.GetService<MwFilesAndDirectories>()!.BaseLicenseFilePath);
            }

            // Configure SignTool binary probing path
            var packageSignToolDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SignTool");
            var packageSignToolParent = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "SignTool");
            // The SignTool folder beside the executable is preferred over one in the parent
            // folder; if neither exists, ConfigureBinaries is not called at all.
            if (Directory.Exists(packageSignToolDir))
            {
                SignTool.ConfigureBinaries(packageSignToolDir);
            }
            else if (Directory.Exists(packageSignToolParent))
            {
                SignTool.ConfigureBinaries(packageSignToolParent);
            }

            // The results are discarded; these calls only construct the three singletons and
            // whatever they depend on, before the migration is awaited and before the window is
            // created.
            Ioc.Default.GetService<MainWindowViewModel>();
            Ioc.Default.GetService<TitleBarViewModel>();
            Ioc.Default.GetService<StartupPageViewModel>();

            // Window creation waits here, so the main window is never created while the snippets
            // migration is still running.
            await snippetsMigration;

            // Provide comes from the same singleton provider the main dialog manager holds, so
            // dialogs attach to this window.
            Window = Ioc.Default.GetService<WindowProvider<MainWindow>>().Provide();
            // The delegate runs later on the window's UI thread, once the current code yields, and
            // installs a SynchronizationContextFixup wrapping that thread's dispatcher queue as
            // its synchronization context.
            Window.DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Normal, () =>
            {
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContextFixup(Window.DispatcherQueue));
            });
            Window.Activate();
            // Positioning runs after Activate and takes the app settings instance registered at
            // the start.
            WindowStartupPositionManager.Setup(Window, appSettings);

            // Read after validation, so the launch event carries whichever license the chosen file
            // produced.
            var license = licenseManager.GetLicense();
            Ioc.Default.GetService<ITelemetryProvider>().SendEvent(new LaunchEvent(appInfo.ProductName, license));
        }

        private void App_UnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
        {
            // Setting Handled to true tells the XAML framework the exception was dealt with, so
            // the app is not torn down for exceptions reported here; the exception itself still
            // goes to the shared handler.
            e.Handled = true;
            _exceptionHandler.Handle(e.Exception);
        }
    };
}
