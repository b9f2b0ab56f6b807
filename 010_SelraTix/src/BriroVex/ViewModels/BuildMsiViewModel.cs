/*
 * Backs the MSI build step of a wizard. It holds the build settings the UI binds to (output path,
 * build method, cab size, compression level and platform) and creates the application info lazily
 * the first time the tab is selected. On build it reads the included files and registries from the
 * shared MrpVmContext and builds an MsiPackage from them. MsiBuilder then runs inside a background
 * progress dialog, a telemetry event is sent and the output folder is opened.
 * HandleTabItemSelected must run before either build command, because the builds dereference the
 * application info it creates. A license-activation message refreshes the button headers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Msi.Builder;
using SelraTix.Package;
using SelraTix.Presentation;
using SelraTix.Shared;
using SelraTix.Suite.Telemetry;
using SelraTix.Telemetry;
using SelraTix.Tpw.Explorer;
using SelraTix.ViewModels;
using SelraTix.Views;
using BriroVex.AppInsights;
using BriroVex.Config;
using BriroVex.Models;
using BriroVex.Views;
using CompressionLevel = SelraTix.Database.CompressionLevel;

namespace BriroVex.ViewModels
{
    /// <summary>
    /// Each build command first checks the license, then the path, then the validation errors, and
    /// only then starts a build.
    /// </summary>
    public class BuildMsiViewModel : MrpNavigableViewModel
    {
        private const string MsiFileExtension = ".msi";
        private const string MsiFileExtensionDescription = "Windows Installer File (.msi)|*.msi;";
        /// <summary>
        /// Cab size used when the NonCompressed method is chosen, so SelectedCabSizeInBytes becomes
        /// 0.
        /// </summary>
        private const int NonCompressedCabSizeInMB = 0;
        /// <summary>
        /// Appended by GetProductName under a trial license; the EndsWith check keeps it from being
        /// appended twice.
        /// </summary>
        private const string TrialSuffix = " - Saved with trial license (cannot be used in production)";

        /// <summary>
        /// Platforms offered in the UI, keyed by value, with the label shown for each.
        /// </summary>
        private static readonly IDictionary<Platform, string> AvailablePlatformsConst =
            new SafeKeyAccessDictionary<Platform, string>
            {
                [Platform.X86] = "32-bit",
                [Platform.X64] = "64-bit"
            };

        /// <summary>
        /// Translates the compression level bound in the UI (the aliased database enum) into the
        /// package enum that MsiPackage expects. The indexer throws KeyNotFoundException for any
        /// value without an entry.
        /// </summary>
        private static readonly IReadOnlyDictionary<CompressionLevel, SelraTix.Package.CompressionLevel>
            CompressionLevelMapping = new ReadOnlyDictionary<CompressionLevel, SelraTix.Package.CompressionLevel>(
                new Dictionary<CompressionLevel, SelraTix.Package.CompressionLevel>
                {
                    [CompressionLevel.None] = SelraTix.Package.CompressionLevel.None,
                    [CompressionLevel.Min] = SelraTix.Package.CompressionLevel.Min,
                    [CompressionLevel.Normal] = SelraTix.Package.CompressionLevel.Normal,
                    [CompressionLevel.Max] = SelraTix.Package.CompressionLevel.Max
                });

        /// <summary>
        /// Full output path of the MSI; builds split it into a directory and a file name.
        /// </summary>
        private string _msiBuildPath;

        private CompressionLevel _selectedCompressionLevel;

        private BuildMethod _selectedBuildMethod;

        private int _selectedCabSizeInMB;

        private Platform _selectedPlatform;

        /// <summary>
        /// Platform detected from the application info on each tab selection; SelectedPlatform is
        /// reset to it.
        /// </summary>
        private Platform _capturedPlatform;

        /// <summary>
        /// Null until the first HandleTabItemSelected; HasUIErrors, ChangeIcon and both builds
        /// dereference it.
        /// </summary>
        private ApplicationInfoViewModel _applicationInfo;

        /// <summary>
        /// Fields are assigned directly, so neither change notifications nor the
        /// SelectedBuildMethod setter's resets run here; the cab size starts at DefaultInnerCabSize
        /// whatever the default method is.
        /// </summary>
        public BuildMsiViewModel()
        {
            var mrpAppSettingsConfig = DependencyManager.Find<MrpAppSettingsConfig>();
            _selectedBuildMethod = GetDefaultBuildMethod(mrpAppSettingsConfig);
            _selectedCabSizeInMB = mrpAppSettingsConfig.DefaultInnerCabSize;
            _selectedCompressionLevel = mrpAppSettingsConfig.DefaultCompressionLevel;
            // Initial path without a package name; it is replaced once the application info has
            // loaded.
            _msiBuildPath = DependencyManager.Find<MrpFilesAndDirectories>().GenerateRepackMsiPath();
            BuildNowCommand = new AsyncCommandDelegate(BuildNow);
            BuildLaterCommand = new AsyncCommandDelegate(BuildLater);
            SelectMsiBuildPathCommand = new CommandDelegate(SelectMsiBuildPath);
            ChangeIconCommand = new CommandDelegate(ChangeIcon, CanChangeIcon);
            // The weak registration lets the messenger drop this view model once nothing else
            // references it; the handler ignores both of its arguments.
            WeakReferenceMessenger.Default.Register<BuildMsiViewModel, Events.LicenseActivatedEvent>(this,
                (recipient, message) => OnLicenseActivated());
        }

        public ICommand BuildNowCommand { get; }

        public ICommand BuildLaterCommand { get; }

        public ICommand SelectMsiBuildPathCommand { get; }

        public ICommand ChangeIconCommand { get; }


        /// <summary>
        /// The cab size and compression controls are disabled for NonCompressed, because the setter
        /// forces them to 0 and None.
        /// </summary>
        public bool IsCabSizeEnabled => SelectedBuildMethod != BuildMethod.NonCompressed;

        public bool IsCompressionLevelEnabled => SelectedBuildMethod != BuildMethod.NonCompressed;


        [PropertyValidator(nameof(MsiBuildPath), Validator = typeof(ValidSavePath), Error = "Invalid file path.",
            UpdateSourceOnError = true)]
        public string MsiBuildPath
        {
            get => _msiBuildPath;
            set => SetProperty(ref _msiBuildPath, value);
        }

        public BuildMethod SelectedBuildMethod
        {
            get => _selectedBuildMethod;
            set
            {
                // Settings are fetched on every set, so default cab sizes changed elsewhere are
                // picked up at the moment the method is switched.
                var mrpAppSettingsConfig = DependencyManager.Find<MrpAppSettingsConfig>();
                // Do not add this setter to the generic property change event as it breaks UI logic!!!
                SetProperty(ref _selectedBuildMethod, value);
                // Going through the property setters rather than the fields raises notifications
                // for the dependent controls. The compression level is reset only for
                // NonCompressed and is kept for the two cab methods.
                if (SelectedBuildMethod == BuildMethod.NonCompressed)
                {
                    // Set values according to UI logic
                    SelectedCabSizeInMB = NonCompressedCabSizeInMB;
                    SelectedCompressionLevel = CompressionLevel.None;
                }
                else if (SelectedBuildMethod == BuildMethod.BuildCabsInside)
                {
                    // Example: switching to BuildCabsInside replaces a user-entered size with
                    // DefaultInnerCabSize.
                    SelectedCabSizeInMB = mrpAppSettingsConfig.DefaultInnerCabSize;
                }
                else if (SelectedBuildMethod == BuildMethod.BuildCabsOutside)
                {
                    SelectedCabSizeInMB = mrpAppSettingsConfig.DefaultOuterCabSize;
                }

                // Both flags are computed properties, so their changes must be raised by hand
                // after the method changes.
                OnPropertyChanged(nameof(IsCabSizeEnabled));
                OnPropertyChanged(nameof(IsCompressionLevelEnabled));
            }
        }

        public CompressionLevel SelectedCompressionLevel
        {
            get => _selectedCompressionLevel;
            set => SetProperty(ref _selectedCompressionLevel, value);
        }

        public int SelectedCabSizeInMB
        {
            get => _selectedCabSizeInMB;
            set => SetProperty(ref _selectedCabSizeInMB, value);
        }

        /// <summary>
        /// The 1024L forces long arithmetic, so sizes above 2047 MB do not overflow int. Example:
        /// 200 MB gives 200 * 1048576 = 209715200 bytes.
        /// </summary>
        public long SelectedCabSizeInBytes => _selectedCabSizeInMB * 1024L * 1024; // MB to B conversion

        public Platform SelectedPlatform
        {
            get => _selectedPlatform;
            set => SetProperty(ref _selectedPlatform, value);
        }

        /// <summary>
        /// Lists every enum value; each one needs an entry in CompressionLevelMapping or the build
        /// lookup throws.
        /// </summary>
        public IEnumerable<CompressionLevel> AvailableCompressionLevels =>
            Enum.GetValues(typeof(CompressionLevel)).Cast<CompressionLevel>();

        public IEnumerable<BuildMethod> AvailableBuildMethods => BuildMethod.All;

        public IDictionary<Platform, string> AvailablePlatforms => AvailablePlatformsConst;


        /// <summary>
        /// Shows a "*Pro" marker while no Pro license is active; OnLicenseActivated re-raises it.
        /// </summary>
        public string BuildNowHeader =>
            !ProLicenseFeatureController.IsProLicense ? "Build MSI *Pro" : "Build MSI";

        public string BuildLaterHeader =>
            !ProLicenseFeatureController.IsProLicense ? "Build MSI later *Pro" : "Build MSI later";


        public ApplicationInfoViewModel ApplicationInfo
        {
            get => _applicationInfo;
            private set => SetProperty(ref _applicationInfo, value);
        }

        /// <summary>
        /// Combines the errors of this view model with those of the selected application model; it
        /// requires ApplicationInfo to have been created.
        /// </summary>
        private bool HasUIErrors => HasErrors || _applicationInfo.Selected?.HasErrors == true;

        /// <summary>
        /// Only the first selection creates ApplicationInfo and subscribes to it; later selections
        /// only re-detect the platform.
        /// </summary>
        public override async Task HandleTabItemSelected(bool backwards = false)
        {
            if (ApplicationInfo == null)
            {
                ApplicationInfo = await ApplicationInfoViewModel.CreateAsync();
                MsiBuildPath = DependencyManager.Find<MrpFilesAndDirectories>()
                    .GenerateRepackMsiPath(ApplicationInfo.Selected.PackageName);
                // Subscribes both to the view model, for Selected changes, and to each model, for
                // Name changes, so the output path follows the package name.
                ApplicationInfo.PropertyChanged += HandleSelectedChanged;
                ApplicationInfo.Models.ForEach(m => m.PropertyChanged += HandleSelectedChanged);
            }

            // Runs on every selection, including a return to this tab, so a platform the user
            // picked earlier is overwritten by the detected one.
            _capturedPlatform = ApplicationInfo.DetectRecommendedPlatform();
            // Reset to default when switched from Env to MSI
            SelectedPlatform = _capturedPlatform;
        }

        private static string GetProductName(string productName)
        {
            // Example: "App" under a trial license becomes "App - Saved with trial license (cannot
            // be used in production)"; a name that already ends with the suffix is returned
            // unchanged.
            if (ProLicenseFeatureController.IsTrialLicense && !productName.EndsWith(TrialSuffix))
            {
                return productName + TrialSuffix;
            }

            return productName;
        }

        private static bool HandleFileImportErrorsCallback(IReadOnlyCollection<FileImportError> fileImportErrors)
        {
            // An empty error list lets the build continue without prompting.
            if (fileImportErrors.IsEmpty())
            {
                return true;
            }

            var viewModel = new FileImportErrorViewModel(fileImportErrors);
            // The builder runs on a background thread, so the modal window is shown on the UI
            // thread. The user's ContinueWithBuild choice is returned to the builder.
            return PresentationExtensions.RunOnUIThread(() =>
            {
                WindowManager.CreateWindow<FileImportErrorWindow>(viewModel, true, true);
                viewModel.ShowModalWindow();
                return viewModel.ContinueWithBuild;
            });
        }

        /// <summary>
        /// Creates cab name with respecting <see cref="CabBuildMethod"/>. For <see cref="CabBuildMethod.Inside"/>:
        /// is converted to "#cabname.cab", for <see cref="CabBuildMethod.Outside"/>: returns default "cabname.cab",
        /// for <see cref="CabBuildMethod.NonCompressed"/> returns empty string
        /// </summary>
        /// <param name="cabBuildMethod">Given cab build method</param>
        /// <returns>Cab name based on build method</returns>
        private static string CreateCabName(SelraTix.Database.CabBuildMethod cabBuildMethod)
        {
            // A single leading '#' is stripped and ".cab" is appended if missing before the method
            // prefix is applied. Example: "#data" becomes "data", then "data.cab", and for Inside
            // "#data.cab".
            var cabName = DependencyManager.Find<MrpAppSettingsConfig>().DefaultCabName;
            cabName = cabName.StartsWith("#") ? cabName.Substring(1) : cabName;

            cabName = cabName.EndsWith(".cab") ? cabName : cabName + ".cab";

            if (cabBuildMethod == SelraTix.Database.CabBuildMethod.Outside)
            {
                // Do nothing
            }
            else if (cabBuildMethod == SelraTix.Database.CabBuildMethod.Inside)
            {
                cabName = "#" + cabName;
            }
            else if (cabBuildMethod == SelraTix.Database.CabBuildMethod.NonCompressed)
            {
                cabName = string.Empty;
            }

            return cabName;
        }

        /// <summary>
        /// Lazy initializer of selection filters. Is called only if user did not click "Exclude files" nor "Exclude Registries" 
        /// and message box with offer for initialize excluding
        /// <param name="pc">Progress callback to which set status message</param>
        /// </summary>
        private static void InitExclusions(ProgressCallback pc)
        {
            // Builds only the trees that do not exist yet, so exclusions the user already made are
            // kept. Both builds read from both trees right after this call.
            var context = DependencyManager.Find<MrpVmContext>();
            if (context.FileTree == null)
            {
                pc.SetMessage("Excluding files...");
                context.InitFileTree();
            }

            if (context.RegistryTree == null)
            {
                pc.SetMessage("Excluding registries...");
                context.InitRegistryTree();
            }
        }

        private void HandleSelectedChanged(object sender, PropertyChangedEventArgs args)
        {
            // A Name change on any subscribed model regenerates the path from that model's name,
            // not only a change on the selected model.
            if (sender is ApplicationInfoModel model &&
                args.PropertyName == nameof(ApplicationInfoModel.Name))
            {
                MsiBuildPath = DependencyManager.Find<MrpFilesAndDirectories>().GenerateRepackMsiPath(model.Name);
                return;
            }

            if (sender is ApplicationInfoViewModel vm && args.PropertyName == nameof(ApplicationInfoViewModel.Selected))
            {
                // A null selection leaves the current path in place.
                if (vm.Selected != null)
                {
                    MsiBuildPath =
                        DependencyManager.Find<MrpFilesAndDirectories>().GenerateRepackMsiPath(vm.Selected.Name);
                }
            }
        }

        /// <summary>
        /// Builds the full MSI including cabs, then reports the outcome and opens the output
        /// folder.
        /// </summary>
        private async Task BuildNow()
        {
            if (!ProLicenseFeatureController.IsProLicense)
            {
                await ShowProRequiredWindow();
                return;
            }

            // An empty path throws before validation runs, so the user sees the message instead of
            // field errors.
            if (_msiBuildPath.IsEmpty())
            {
                throw new AppRuntimeException("Please select msi build path.");
            }

            // Validates the selected model first so HasUIErrors reflects its current values.
            ValidateUI();
            if (HasUIErrors)
            {
                return;
            }

            // The lambda runs off the UI thread; the BuildResult it returns is awaited here.
            var buildResult = await ActionWithProgressDialog.Create().WithoutDelay()
                .WithInitialMessage("Preparing to build MSI package...").InvokeBackground(progressHandler =>
                {
                    var context = DependencyManager.Find<MrpVmContext>();

                    var progress = new ProgressCallback(callback => progressHandler.ProgressCallback.SetMessage(
                        callback.Message));

                    // Must run before the package is built, because FileTree and RegistryTree are
                    // dereferenced below.
                    InitExclusions(progress);

                    // Output and build directories are both the folder of the chosen path.
                    // Temporary files go to an "MRP" folder under the app temp directory, and
                    // CopySourcesToOutput is set only on this path.
                    var package = new MsiPackage
                    {
                        FileSystemEntries = context.FileTree.IncludedPaths.Select(path =>
                                new FileSystemEntry {SourcePath = path.SourcePath, TargetPath = path.TargetPath})
                            .ToList(),
                        Registries = context.RegistryTree.IncludedRegistries.Cast<Registry>().ToList(),
                        OutputDirectory = Path.GetDirectoryName(_msiBuildPath),
                        BuildDirectory = Path.GetDirectoryName(_msiBuildPath),
                        TempDirectory = Path.Combine(AppTempDirManager.GetTempFileDirPath(), "MRP"),
                        OutputFileName = Path.GetFileName(_msiBuildPath),
                        CabName = CreateCabName(_selectedBuildMethod.CabBuildMethod),
                        CompressionLevel = CompressionLevelMapping[_selectedCompressionLevel],
                        CabSizeInBytes = SelectedCabSizeInBytes,
                        Platform = _selectedPlatform,
                        PackageName = GetProductName(_applicationInfo.Selected.Name),
                        Version = _applicationInfo.Selected.Version,
                        Publisher = _applicationInfo.Selected.Vendor,
                        Icon = IconSource.FromIcon(_applicationInfo.Selected.Icon),
                        CopySourcesToOutput = true
                    };

                    var configuration = new MsiBuildSettings
                    {
                        ProgressCallback = progress,
                        HandleFileImportErrorsCallback = HandleFileImportErrorsCallback
                    };

                    var result = DependencyManager.Find<MsiBuilder>().Build(package, configuration);

                    return result;
                });

            // Sent for every result, including Cancelled, and before any message is shown.
            SendInstallerTelemetryEvent();

            // Every known result opens the output folder; an unrecognized result throws.
            switch (buildResult)
            {
                case BuildResult.Successful:
                    await WindowManager.ShowMessageAsync("Build successful!");
                    OpenProjectDirectory();
                    break;
                case BuildResult.NoFilesAdded:
                    await WindowManager.ShowMessageAsync(
                        "No new files were added to database. CAB build was skipped");
                    OpenProjectDirectory();
                    break;
                case BuildResult.Skipped:
                    await WindowManager.ShowMessageAsync(
                        "MSI created successfully however CAB build was aborted by user");
                    OpenProjectDirectory();
                    break;
                case BuildResult.Cancelled:
                    OpenProjectDirectory();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// Like BuildNow, but it sets SkipCabBuild and omits the build directory, temp directory
        /// and source copy. It ignores the builder's result and always reports success.
        /// </summary>
        private async Task BuildLater()
        {
            if (!ProLicenseFeatureController.IsProLicense)
            {
                await ShowProRequiredWindow();
                return;
            }

            if (_msiBuildPath.IsEmpty())
            {
                throw new AppRuntimeException("Please select msi build path.");
            }

            ValidateUI();
            if (HasUIErrors)
            {
                return;
            }

            await ActionWithProgressDialog.Create().WithoutDelay()
                .WithInitialMessage("Preparing to build MSI package...").InvokeBackground(progressHandler =>
                {
                    var context = DependencyManager.Find<MrpVmContext>();

                    var progress = new ProgressCallback(callback => progressHandler.ProgressCallback.SetMessage(
                        callback.Message));

                    InitExclusions(progress);

                    var package = new MsiPackage
                    {
                        FileSystemEntries = context.FileTree.IncludedPaths.Select(path =>
                                new FileSystemEntry {SourcePath = path.SourcePath, TargetPath = path.TargetPath})
                            .ToList(),
                        Registries = context.RegistryTree.IncludedRegistries.Cast<Registry>().ToList(),
                        OutputDirectory = Path.GetDirectoryName(_msiBuildPath),
                        OutputFileName = Path.GetFileName(_msiBuildPath),
                        CabName = CreateCabName(_selectedBuildMethod.CabBuildMethod),
                        CompressionLevel = CompressionLevelMapping[_selectedCompressionLevel],
                        CabSizeInBytes = SelectedCabSizeInBytes,
                        Platform = _selectedPlatform,
                        PackageName = GetProductName(_applicationInfo.Selected.Name),
                        Version = _applicationInfo.Selected.Version,
                        Publisher = _applicationInfo.Selected.Vendor,
                        Icon = IconSource.FromIcon(_applicationInfo.Selected.Icon)
                    };

                    var configuration = new MsiBuildSettings
                    {
                        SkipCabBuild = true,
                        ProgressCallback = progress,
                        HandleFileImportErrorsCallback = HandleFileImportErrorsCallback
                    };

                    DependencyManager.Find<MsiBuilder>().Build(package, configuration);
                });

            SendInstallerTelemetryEvent();

            await WindowManager.ShowMessageAsync("MSI created successfully");
            OpenProjectDirectory();
        }

        private void SelectMsiBuildPath()
        {
            // An empty return, as when the dialog is cancelled, keeps the previous path.
            var filePath = WindowManager.SaveFileDialog(MsiFileExtension, MsiFileExtensionDescription);

            if (filePath.IsNotEmpty())
            {
                MsiBuildPath = filePath;
            }
        }

        private void ChangeIcon()
        {
            // Offers the icons of all application models, not only the selected one.
            var viewModel = new ChangeIconViewModel(
                _applicationInfo.Models.Select(model => model.Icon).ToList()
            );

            WindowManager.CreateWindow<ChangeIconWindow>(viewModel, true);
            viewModel.ShowModalWindow();

            // The icon changes only when the user confirms and actually picked an icon.
            if (viewModel.Confirmed && viewModel.SelectedIcon != null)
            {
                _applicationInfo.Selected.Icon = viewModel.SelectedIcon;
            }
        }

        /// <summary>
        /// Can execute once application info exists and has a selection.
        /// </summary>
        private bool CanChangeIcon() => _applicationInfo?.Selected != null;

        /// <summary>
        /// Maps the configured cab method to a BuildMethod; Inside and Outside map directly, and
        /// any other value falls back to NonCompressed.
        /// </summary>
        private BuildMethod GetDefaultBuildMethod(MrpAppSettingsConfig config)
        {
            if (config.DefaultBuildMethod == SelraTix.Database.CabBuildMethod.Inside)
            {
                return BuildMethod.BuildCabsInside;
            }

            return config.DefaultBuildMethod == SelraTix.Database.CabBuildMethod.Outside
                ? BuildMethod.BuildCabsOutside
                : BuildMethod.NonCompressed;
        }

        private void OpenProjectDirectory()
        {
            try
            {
                // Check if project directory exists, otherwise create it
                var projectDirectoryPath = Path.GetDirectoryName(_msiBuildPath);
                // Creates the folder if it is missing so that Explorer always has a target to
                // open.
                if (!Directory.Exists(projectDirectoryPath))
                {
                    Directory.CreateDirectory(projectDirectoryPath);
                }
                
                ExplorerWrapper.OpenWinExplorer(projectDirectoryPath);
            }
            catch (IOException)
            {
            }
        }

        private void ValidateUI()
        {
            // Only the selected model is validated; this view model's own MsiBuildPath error comes
            // from its property validator.
            _applicationInfo.Selected?.Validate();
        }

        private void OnLicenseActivated()
        {
            // The headers are computed from the license state, so they must be re-raised when it
            // changes.
            OnPropertyChanged(nameof(BuildLaterHeader));
            OnPropertyChanged(nameof(BuildNowHeader));
        }

        private void SendInstallerTelemetryEvent()
        {
            // Fire-and-forget, so the build flow never waits on telemetry. It reports the captured
            // name, version and vendor rather than the edited ones, and it reads the fields when
            // the task runs.
            _ = Task.Run(async () =>
            {
                var telemetryEvent = new MrpPackageTelemetryEvent
                {
                    App = "BriroVex",
                    PackageName = _applicationInfo.Selected.CapturedName,
                    PackageVersion = _applicationInfo.Selected.CapturedVersion,
                    PackageVendor = _applicationInfo.Selected.CapturedVendor,
                    Architecture = _selectedPlatform.ToString(),
                    OutputType = "msi"
                };

                var telemetryProvider = DependencyManager.Find<SelraTix.Suite.Telemetry.TelemetryProvider>();
                await telemetryProvider.SendEvent(telemetryEvent);
            });
        }

        /// <summary>
        /// A fixed set of build options: the constructor is private, so only the three static
        /// instances exist and the setter compares them by reference.
        /// </summary>
        public sealed class BuildMethod
        {
            private BuildMethod(SelraTix.Database.CabBuildMethod cabBuildMethod, string name)
            {
                CabBuildMethod = cabBuildMethod;
                Name = name;
            }

            public static readonly BuildMethod BuildCabsInside =
                new BuildMethod(SelraTix.Database.CabBuildMethod.Inside, "Build CAB inside msi");

            public static readonly BuildMethod BuildCabsOutside =
                new BuildMethod(SelraTix.Database.CabBuildMethod.Outside, "Build CAB outside msi");

            public static readonly BuildMethod NonCompressed =
                new BuildMethod(SelraTix.Database.CabBuildMethod.NonCompressed, "Build as Noncompressed");

            public string Name { get; }

            public SelraTix.Database.CabBuildMethod CabBuildMethod { get; }

            /// <summary>
            /// Order in which the options appear in the UI list.
            /// </summary>
            public static readonly IReadOnlyCollection<BuildMethod> All = new List<BuildMethod>
            {
                BuildCabsInside, BuildCabsOutside, NonCompressed
            }.AsReadOnly();

            /// <summary>
            /// Returns the label that the UI displays for the option.
            /// </summary>
            public override string ToString() => Name;
        }

        /// <summary>
        /// Accepts paths whose file or folder does not exist yet, since the MSI is created later.
        /// </summary>
        private class ValidSavePath : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                var path = objectToValidate.SafeToString();
                try
                {
                    // Check whether the path is valid or not
                    File.GetAttributes(path);
                    return true;
                }
                catch (FileNotFoundException)
                {
                    return true;
                }
                catch (DirectoryNotFoundException)
                {
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
