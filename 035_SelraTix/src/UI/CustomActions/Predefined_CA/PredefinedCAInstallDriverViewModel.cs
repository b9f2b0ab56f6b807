/*
 * Editor models for two predefined custom actions that install or uninstall driver files from the
 * package. Both keep Target as a boolean flag followed by pipe-separated "[#FileKey]" references.
 * The shared base parses the references into Arguments, and its add, edit and remove commands
 * change that list through a file picker before calling WriteArguments. Each subclass implements
 * WriteArguments to write its own flag first, and reads that flag back from the start of Target
 * after the base has parsed the list.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Events;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.Shared;
using SelraTix.UI.FileEditor;
using SelraTix.ViewModels;
using SelraTix.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SelraTix.UI.CustomActions.Predefined_CA {
    public abstract class PredefinedCABaseInstallDriverViewModel : CustomActionsEditorModel {
        /// <summary>
        /// Holds a raw Target token and the path resolved for it once at construction. DisplayValue
        /// is null when the token is not a known "[#Key]" reference.
        /// </summary>
        public class DriverReference {
            public DriverReference(string value) {
                Value = value;
                DisplayValue = PredefinedCAHelpers.ResolveDisplayValue(value);
            }

            public string Value { get; }
            public string DisplayValue { get; }
        }

        private readonly string _actionName;
        /// <summary>
        /// List bound to the editor; its order is the order written to Target.
        /// </summary>
        private readonly ObservableList<DriverReference> _arguments;
        private int _selectedArgumentIndex;

        public PredefinedCABaseInstallDriverViewModel(MsiDataRow row) : base(row) {
            if (Action.Length > GetId().Length)
                _actionName = GetDisplayName() + " (" + Action.Replace(GetId(), string.Empty) + ")";
            else _actionName = GetDisplayName();
            _selectedArgumentIndex = -1;
            _arguments = new ObservableList<DriverReference>();
            // Overrides run here, before the subclass constructor body, which fills their flags
            // from Target. The commands are created only afterwards.
            ReadArguments();

            AddDriverCommand = new CommandDelegate(AddDriver);
            EditDriverCommand = new CommandDelegate(EditDriver, CanEditDriver);
            RemoveDriverCommand = new CommandDelegate(RemoveDriver, CanRemoveDriver);
        }
        public abstract string GetId();
        public abstract string GetDisplayName();

        public ICommand AddDriverCommand { get; }
        public ICommand EditDriverCommand { get; }
        public ICommand RemoveDriverCommand { get; }

        public ObservableList<DriverReference> Arguments => _arguments;

        public int SelectedArgumentIndex {
            get => _selectedArgumentIndex;
            set => SetProperty(ref _selectedArgumentIndex, value);
        }

        public override string MPDisplayName => _actionName;

        public override void Refresh() {
            base.Refresh();
            ReadArguments();
        }

        /// <summary>
        /// Example: "True|[#drv1]|[#drv2]" yields two references. Every token equal to true or
        /// false is dropped, as are empty tokens, and an empty Target leaves the list as it was.
        /// </summary>
        protected virtual void ReadArguments() {
            if (Target.IsNotEmpty()) {
                var drivers = Target.Split(new char[] {
                        '|'
                }, StringSplitOptions.RemoveEmptyEntries).Where(arg => !arg.Equals("false", StringComparison.OrdinalIgnoreCase) &&
                        !arg.Equals("true", StringComparison.OrdinalIgnoreCase)).Select(path => new DriverReference(path));
                _arguments.Reset(drivers);
            }
        }


        /// <summary>
        /// The picker may return several files. Each is appended as "[#Key]", Target is rewritten,
        /// and the last added entry is selected; a cancel or an empty selection changes nothing.
        /// </summary>
        private void AddDriver() {
            var viewModel = new SelectFileFromMsiViewModel(null, false);

            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel);
            viewModel.ShowModalWindow();

            var files = viewModel.SelectedFiles;
            if (viewModel.Confirmed && files.IsNotEmpty()) {
                foreach (var file in files) {
                    Arguments.Add(new DriverReference("[#" + file.FileKey + "]"));
                }
                WriteArguments();
                SelectedArgumentIndex = Arguments.Count - 1;
            }
        }

        /// <summary>
        /// Opens the picker on the selected entry's key, with the "[#" and "]" stripped. On
        /// confirm, the entry is replaced in place by RemoveAt plus Insert, so its position in
        /// Target is kept.
        /// </summary>
        private void EditDriver() {
            var selectAtIndex = SelectedArgumentIndex;
            var selectedValue = string.Empty;
            if (selectAtIndex != -1)
                selectedValue = Arguments[selectAtIndex].Value.TrimStart("[#".ToArray()).TrimEnd(']');

            var viewModel = new SelectFileFromMsiViewModel(selectedValue, false);

            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel);
            viewModel.ShowModalWindow();

            if (viewModel.Confirmed && viewModel.SelectedFile != null) {
                Arguments.RemoveAt(selectAtIndex);
                Arguments.Insert(selectAtIndex, new DriverReference("[#" + viewModel.SelectedFile.FileKey + "]"));
                WriteArguments();
                SelectedArgumentIndex = selectAtIndex;
            }
        }

        /// <summary>
        /// Guards the command so EditDriver only runs with a valid selection index.
        /// </summary>
        private bool CanEditDriver() => SelectedArgumentIndex >= 0;

        /// <summary>
        /// RemoveDriverCommand only runs when CanRemoveDriver allows it, so the index is
        /// non-negative. The selection is read after removal and assigned back once Target is
        /// rewritten.
        /// </summary>
        private void RemoveDriver() {
            Arguments.RemoveAt(SelectedArgumentIndex);
            var selectAt = SelectedArgumentIndex;
            WriteArguments();
            SelectedArgumentIndex = selectAt;
        }

        private bool CanRemoveDriver() => SelectedArgumentIndex >= 0;
        /// <summary>
        /// Each subclass serializes its flag followed by Arguments.
        /// </summary>
        public abstract void WriteArguments();
    }

    /// <summary>
    /// Install variant, whose flag is ImportCertificate.
    /// </summary>
    public class PredefinedCAInstallDriverViewModel : PredefinedCABaseInstallDriverViewModel {
        public static readonly string Id = "MP_SetInstallDriver";
        public static readonly string DisplayName = "Install Drivers";

        private bool _importCertificate;

        public PredefinedCAInstallDriverViewModel(MsiDataRow row) : base(row) {

        }

        /// <summary>
        /// Without a Pro license, the name carries a " *Pro" marker; UpdateProFields raises a
        /// change notification for it once a license is activated.
        /// </summary>
        public static string SelectionName {
            get {
                if (!ProLicenseFeatureController.IsProLicense)
                    return DisplayName + " *Pro";
                return DisplayName;
            }
        }


        public bool ImportCertificate {
            get => _importCertificate;
            set {
                SetProperty(ref _importCertificate, value);
                WriteArguments();
            }
        }

        /// <summary>
        /// With a Pro license, adds the binary and an action with an empty Target that runs at
        /// sequence 5010 when not removing. Without one, it only shows the Pro-required window and
        /// adds nothing.
        /// </summary>
        public static async Task AddCustomAction() {
            if (ProLicenseFeatureController.IsProLicense) {
                var customActionTable = MsiDatabaseUtils.FindOrInitPredefinedTable(CustomActionsEditorViewModel.CustomActionTableName);
                var binaryTable = MsiDatabaseUtils.FindOrInitPredefinedTable(BinaryManager.TableName);
                PredefinedActions.AddBinary("MP_InstallDriver.dll", binaryTable);
                PredefinedActions.AddPredefinedCustomAction(customActionTable, "MP_InstallDriver", Id, "MP_InstallDriver.dll", "Install", string.Empty, "NOT REMOVE", 5010);
            } else {
                await ProLicenseFeatureController.ShowProRequiredWindow();
            }
        }

        public override string GetId() => Id;

        /// <summary>
        /// Example: true with two drivers gives "True|[#drv1]|[#drv2]". With no drivers it gives
        /// "True|", whose trailing empty token is dropped on read.
        /// </summary>
        public override void WriteArguments() {
            Target = ImportCertificate + "|" + string.Join("|", Arguments.Select(arg => arg.Value ?? ""));
        }

        public override string GetDisplayName() => DisplayName;

        protected override void ReadArguments() {
            base.ReadArguments();
            if (Target.IsNotEmpty()) {
                // Assigns the field, not the property, so reading does not rewrite Target. The
                // case-insensitive test matches the capitalized "True" that WriteArguments
                // produces.
                _importCertificate = Target.StartsWith("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        [EventListener(Event = typeof(LicenseActivatedEvent))]
        void UpdateProFields() {
            OnPropertyChanged(nameof(SelectionName));
        }
    }

    /// <summary>
    /// Uninstall variant, whose flag is DeleteFromStore.
    /// </summary>
    public class PredefinedCAUninstallDriverViewModel : PredefinedCABaseInstallDriverViewModel {
        public static readonly string Id = "MP_SetUninstallDriver";
        public static readonly string DisplayName = "Uninstall Drivers";

        private bool _deleteFromStore;

        public PredefinedCAUninstallDriverViewModel(MsiDataRow row) : base(row) {
        }

        public static string SelectionName => DisplayName;

        public bool DeleteFromStore {
            get => _deleteFromStore;
            set {
                SetProperty(ref _deleteFromStore, value);
                WriteArguments();
            }
        }

        /// <summary>
        /// The new action starts with an empty Target, so the flag stays false and the list stays
        /// empty until edited.
        /// </summary>
        public static void AddCustomAction() {
            var customActionTable = MsiDatabaseUtils.FindOrInitPredefinedTable(CustomActionsEditorViewModel.CustomActionTableName);
            var binaryTable = MsiDatabaseUtils.FindOrInitPredefinedTable(BinaryManager.TableName);
            PredefinedActions.AddBinary("MP_InstallDriver.dll", binaryTable);
            // Shares the install binary and calls its Uninstall entry point; runs when REMOVE is ALL.
            PredefinedActions.AddPredefinedCustomAction(customActionTable, "MP_UninstallDriver", Id, "MP_InstallDriver.dll", "Uninstall", string.Empty, "REMOVE~=\"ALL\"", 2010);
        }

        public override string GetId() => Id;

        /// <summary>
        /// Uses the same format as the install variant: the flag first, then the driver references.
        /// </summary>
        public override void WriteArguments() {
            Target = DeleteFromStore + "|" + string.Join("|", Arguments.Select(arg => arg.Value ?? ""));
        }

        public override string GetDisplayName() => DisplayName;

        protected override void ReadArguments() {
            base.ReadArguments();
            if (Target.IsNotEmpty()) {
                // Assigns the field directly so reading does not trigger WriteArguments through
                // the setter.
                _deleteFromStore = Target.StartsWith("true", StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
