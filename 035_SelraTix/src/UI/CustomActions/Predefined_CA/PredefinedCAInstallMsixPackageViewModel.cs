using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SelraTix.Database;
using SelraTix.Msi.Builder;

namespace SelraTix.UI.CustomActions.Predefined_CA
{
    /// <summary>
    /// Shared base of the MSIX package actions (MP_InstallMsixPackage.dll): Target holds the
    /// command line the MSI builder also writes, -Path "package" [-ExternalLocation "folder"].
    /// </summary>
    public abstract class PredefinedCABaseMsixPackageViewModel : PredefinedCABaseViewModel
    {
        private string _packagePath;
        private string _externalLocation;
        private bool _isReading;

        protected PredefinedCABaseMsixPackageViewModel(MsiDataRow row) : base(row)
        {
        }

        public string PackagePath
        {
            get => _packagePath;
            set
            {
                SetProperty(ref _packagePath, value);
                WriteArguments();
            }
        }

        public string ExternalLocation
        {
            get => _externalLocation;
            set
            {
                SetProperty(ref _externalLocation, value);
                WriteArguments();
            }
        }

        protected static async Task AddCustomAction(string customAction, string id, string entryPoint, string target, string condition, int sequence)
        {
            var customActionTable = MsiDatabaseUtils.FindOrInitPredefinedTable(CustomActionsEditorViewModel.CustomActionTableName);
            var binaryTable = MsiDatabaseUtils.FindOrInitPredefinedTable(BinaryManager.TableName);

            PredefinedActions.AddBinary("MP_InstallMsixPackage.dll", binaryTable);
            PredefinedActions.AddPredefinedCustomAction(customActionTable, customAction, id, "MP_InstallMsixPackage.dll", entryPoint, target, condition, sequence);
            await Task.CompletedTask;
        }

        protected override void ReadArguments()
        {
            try
            {
                _isReading = true;
                PackagePath = ReadOption("Path");
                ExternalLocation = ReadOption("ExternalLocation");
            }
            finally
            {
                _isReading = false;
            }
        }

        protected override void WriteArguments()
        {
            if (_isReading)
            {
                return;
            }

            Target = $"-Path \"{PackagePath}\"" + (string.IsNullOrEmpty(ExternalLocation) ? string.Empty : $" -ExternalLocation \"{ExternalLocation}\"");
        }

        private string ReadOption(string name)
        {
            var match = Regex.Match(Target ?? string.Empty, "-" + name + " \"([^\"]*)\"");
            return match.Success ? match.Groups[1].Value : null;
        }
    }

    public class PredefinedCAInstallMsixPackageViewModel : PredefinedCABaseMsixPackageViewModel
    {
        public static readonly string Id = "MP_SetInstallMsixPackage";
        public static readonly string DisplayName = "Install MSIX package";

        public PredefinedCAInstallMsixPackageViewModel(MsiDataRow row) : base(row)
        {
        }

        public static string SelectionName => DisplayName;

        public static Task AddCustomAction()
        {
            return AddCustomAction("MP_InstallMsixPackage", Id, "Install", "-Path \"[INSTALLDIR]package.msix\"", "NOT REMOVE", 5010);
        }

        public override string GetId() => Id;

        public override string GetDisplayName() => DisplayName;
    }

    public class PredefinedCAUninstallMsixPackageViewModel : PredefinedCABaseMsixPackageViewModel
    {
        public static readonly string Id = "MP_SetUninstallMsixPackage";
        public static readonly string DisplayName = "Uninstall MSIX package";

        public PredefinedCAUninstallMsixPackageViewModel(MsiDataRow row) : base(row)
        {
        }

        public static string SelectionName => DisplayName;

        public static Task AddCustomAction()
        {
            return AddCustomAction("MP_UninstallMsixPackage", Id, "Uninstall", "-Path \"[INSTALLDIR]package.msix\"", "REMOVE~=\"ALL\"", 2620);
        }

        public override string GetId() => Id;

        public override string GetDisplayName() => DisplayName;
    }
}
