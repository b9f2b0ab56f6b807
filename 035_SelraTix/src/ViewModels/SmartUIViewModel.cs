/*
 * Supplies the numeric badges shown next to each editor, turning a zero count, a missing count or
 * hidden badges into null so that no badge is drawn. Most counts come from the Models collection
 * of the matching editor view model, found through DependencyManager. The Registry, File and
 * Feature counts read row counts straight from the open database. Nothing is cached: RefreshCounts
 * only raises change notifications so the view reads every getter again, and RefreshView queues it
 * on the UI thread at ContextIdle priority after refreshing the uninstall programs view model.
 */
using System.Windows.Threading;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.ViewModels {
    public class SmartUIViewModel : NotifyPropertyChangedSupport {
        
        private bool badgeVisibility;
       
        /// <summary>
        /// Going through the setter raises the badge notifications once at creation.
        /// </summary>
        public SmartUIViewModel() {
            BadgeVisibility = true;
        }

        public void RefreshView() {
            DependencyManager.Find<UninstallOrChangeProgramsViewModel>().RefreshView();
            // Queued rather than run directly, so the counts are read only after the dispatcher's
            // higher-priority work has been handled.
            PresentationExtensions.RunOnUIThreadAsync(RefreshCounts, DispatcherPriority.ContextIdle);
        }
        
        /// <summary>
        /// Example: 7 stays 7 and 0 becomes null; any value becomes null while BadgeVisibility is
        /// false, and a null input stays null.
        /// </summary>
        private int? CountZeroNull(int? value) {
            return value == 0 || !BadgeVisibility ? null : value;
        }

        public bool BadgeVisibility {
            get => badgeVisibility;
            set {
                badgeVisibility = value;
                OnPropertyChanged(nameof(BadgeVisibility));
                // Toggling re-raises every count, so all badges appear or disappear at once.
                RefreshCounts();
            }
        }

        private void RefreshCounts() {
            OnPropertyChanged(nameof(UpgradeCount));
            OnPropertyChanged(nameof(FeatureCount));
            OnPropertyChanged(nameof(FileCount));
            OnPropertyChanged(nameof(RegistryCount));
            OnPropertyChanged(nameof(ShortcutCount));
            OnPropertyChanged(nameof(IniFileCount));
            OnPropertyChanged(nameof(AppSearchCount));
            OnPropertyChanged(nameof(EnvironmentVariableCount));
            OnPropertyChanged(nameof(MergeModuleCount));
            OnPropertyChanged(nameof(CustomActionCount));
            OnPropertyChanged(nameof(InstallExecuteCount));
            OnPropertyChanged(nameof(ServiceCount));
            OnPropertyChanged(nameof(ServiceControlCount));
            OnPropertyChanged(nameof(ExtensionCount));
            OnPropertyChanged(nameof(ODBCDataSourceCount));
            OnPropertyChanged(nameof(ODBCDriverCount));
            OnPropertyChanged(nameof(PropertyCount));
        }

        public int? ServiceCount => CountZeroNull(DependencyManager.Find<ServiceEditorViewModel>().Models?.Count);
        public int? ServiceControlCount => CountZeroNull(DependencyManager.Find<ServiceControlEditorViewModel>().Models?.Count);
        public int? ExtensionCount => CountZeroNull(DependencyManager.Find<FileExtensionEditorViewModel>().Models?.Count);
        public int? InstallExecuteCount => CountZeroNull(DependencyManager.Find<InstallExecuteSequenceEditorViewModel>().Models?.Count);
        public int? CustomActionCount => CountZeroNull(DependencyManager.Find<CustomActionsEditorViewModel>().Models?.Count);
        public int? ODBCDataSourceCount => CountZeroNull(DependencyManager.Find<ODBCDataSourceEditorViewModel>().Models?.Count);
        public int? ODBCDriverCount => CountZeroNull(DependencyManager.Find<ODBCDriverEditorViewModel>().Models?.Count);
        public int? MergeModuleCount => CountZeroNull(DependencyManager.Find<MergeModuleEditorViewModel>().Models?.Count);
        public int? EnvironmentVariableCount => CountZeroNull(DependencyManager.Find<EnvironmentVariablesEditorViewModel>().Models?.Count);
        public int? AppSearchCount => CountZeroNull(DependencyManager.Find<AppSearchEditorViewModel>().Models?.Count);
        public int? UpgradeCount => CountZeroNull(DependencyManager.Find<UpgradeEditorViewModel>().Models?.Count);
        public int? ShortcutCount => CountZeroNull(DependencyManager.Find<ShortcutEditorViewModel>().Models?.Count);
        public int? IniFileCount => CountZeroNull(DependencyManager.Find<IniFileEditorViewModel>().Models?.Count);
        /// <summary>
        /// Null when no database is open or the table is absent, which hides the badge.
        /// </summary>
        public int? RegistryCount => CountZeroNull(MsiDatabaseManager.GetDatabase()?.FindTable("Registry")?.Rows.Count);
        public int? FileCount => CountZeroNull(MsiDatabaseManager.GetDatabase()?.FindTable("File")?.Rows.Count);
        public int? FeatureCount => CountZeroNull(MsiDatabaseManager.GetDatabase()?.FindTable("Feature")?.Rows.Count);
        public int? PropertyCount => CountZeroNull(DependencyManager.Find<PropertyEditorViewModel>().Models?.Count);
    }
}
