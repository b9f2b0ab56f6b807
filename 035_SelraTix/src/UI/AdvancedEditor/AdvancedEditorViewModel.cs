/*
 * Backs the advanced editor menu with per-section item counts, four selection flags, a persisted
 * choice between grid and single views, and a command that toggles that choice. RefreshView
 * listens for database, transform, table, row and build events and queues RefreshCounts on the UI
 * thread. RefreshCounts takes each count from another editor view model's Models collection or,
 * for the Registry, File and Feature tables, from the open database's row count. It turns zero
 * into null and raises a change notification only for counts that changed.
 */
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Presentation;
using SelraTix.UI.CustomActions;
using SelraTix.UI.EnvVars;
using SelraTix.UI.FileExtensions;
using SelraTix.UI.InstallExecuteSequence;
using SelraTix.UI.IniFiles;
using SelraTix.UI.MergeModules;
using SelraTix.UI.ODBC;
using SelraTix.UI.Permissions;
using SelraTix.UI.Property;
using SelraTix.UI.ServiceControl;
using SelraTix.UI.Services;
using SelraTix.UI.Shortcuts;
using SelraTix.UI.Upgrade;
using SelraTix.UI.AppSearch;

namespace SelraTix.UI.AdvancedEditor
{
    public class AdvancedEditorViewModel : NotifyPropertyChangedSupport
    {
        private bool _isGeneralInfoSelected;
        private bool _isUninstallOrChangeProgramSelected;
        private bool _isSummaryInfoSelected;
        private bool _isFeatureOverviewEditorSelected;

        /// <summary>
        /// Each count is null when its source is missing or empty, and otherwise positive; the
        /// read-only properties below expose these fields, which change only through UpdateCount.
        /// </summary>
        private int? _serviceCount;
        private int? _serviceControlCount;
        private int? _extensionCount;
        private int? _installExecuteCount;
        private int? _customActionCount;
        private int? _odbcDataSourceCount;
        private int? _odbcDriverCount;
        private int? _mergeModuleCount;
        private int? _environmentVariableCount;
        private int? _appSearchCount;
        private int? _upgradeCount;
        private int? _shortcutCount;
        private int? _iniFileCount;
        private int? _registryCount;
        private int? _fileCount;
        private int? _featureCount;
        private int? _propertyCount;

        public AdvancedEditorViewModel()
        {
			SwitchViewsCommand = new CommandDelegate(SwitchViews);
        }

        public ICommand SwitchViewsCommand { get; }

        public int? ServiceCount => _serviceCount;
        public int? ServiceControlCount => _serviceControlCount;
        public int? ExtensionCount => _extensionCount;
        public int? InstallExecuteCount => _installExecuteCount;
        public int? CustomActionCount => _customActionCount;
        public int? ODBCDataSourceCount => _odbcDataSourceCount;
        public int? ODBCDriverCount => _odbcDriverCount;
        public int? MergeModuleCount => _mergeModuleCount;
        public int? EnvironmentVariableCount => _environmentVariableCount;
        public int? AppSearchCount => _appSearchCount;
        public int? UpgradeCount => _upgradeCount;
        public int? ShortcutCount => _shortcutCount;
        public int? IniFileCount => _iniFileCount;
        public int? RegistryCount => _registryCount;
        public int? FileCount => _fileCount;
        public int? FeatureCount => _featureCount;
        public int? PropertyCount => _propertyCount;


        public bool IsGeneralInfoSelected
        {
            get { return _isGeneralInfoSelected; }
            set { SetProperty(ref _isGeneralInfoSelected, value); }
        }

        public bool IsUninstallOrChangeProgramSelected
        {
            get { return _isUninstallOrChangeProgramSelected; }
            set { SetProperty(ref _isUninstallOrChangeProgramSelected, value); }
        }

        public bool IsSummaryInfoSelected
        {
            get { return _isSummaryInfoSelected; }
            set { SetProperty(ref _isSummaryInfoSelected, value); }
        }

        public bool IsFeatureOverviewEditorSelected
        {
            get { return _isFeatureOverviewEditorSelected; }
            set { SetProperty(ref _isFeatureOverviewEditorSelected, value); }
        }

        public AdvancedEditorViewType ViewType
        {
            get
            {
                // The setting is read and parsed on every get, and a missing or unparsable value
                // such as "Tiles" falls back to Grid. Enum.TryParse also accepts numeric text, so
                // "1" parses without a check that it names a member.
                return System.Enum.TryParse(DependencyManager.Find<MpAppSettingsConfig>().AdvancedEditorViewType, out AdvancedEditorViewType viewType)
                    ? viewType
                    : AdvancedEditorViewType.Grid;
            }

            set
            {
                // Stores the enum name, such as "Single", which the getter parses back. The
                // notification is raised even when the value is unchanged.
                DependencyManager.Find<MpAppSettingsConfig>().AdvancedEditorViewType = value.ToString();
                OnPropertyChanged(nameof(ViewType));
            }
        }

        /// <summary>
        /// DatabaseOpenedEvent is registered with priority int.MinValue + 1, one above every other
        /// event here, which all use int.MinValue.
        /// </summary>
        [EventListener(Event = typeof(DatabaseOpenedEvent), Priority = int.MinValue + 1)]
        [EventListener(Event = typeof(DatabaseClosedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TransformCreatedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TransformAppliedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TransformRemovedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TableAddedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TableDroppedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(TableImportedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(RowsAddedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(RowsDeletedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(PrimaryKeyModifiedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(RowModifiedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(SummaryInfoModifiedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(DatabaseCodePageModifiedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(MergeModuleAppliedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(DirectoriesAndFilesModifiedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(DatabaseCleanedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(BulkCellUpdateEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(RegistryImportedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(PermissionsAppliedEvent), Priority = int.MinValue)]
        [EventListener(Event = typeof(CabBuildEvent), Priority = int.MinValue)]
        public void RefreshView()
        {
            // ContextIdle is a low dispatcher priority, below input and rendering, so counting
            // waits for that work. Every event queues its own refresh, so a burst of events
            // recounts several times.
            PresentationExtensions.RunOnUIThreadAsync(() => { RefreshCounts(); }, DispatcherPriority.ContextIdle);
        }

        private int? CountZeroNull(int? value)
        {
            // 0 becomes null, 12 stays 12, and null stays null.
            return value == 0 ? null : value;
        }

        private void RefreshCounts()
        {
            // A null Models collection gives a null count, which UpdateCount keeps as null.
            UpdateCount(ref _serviceCount, DependencyManager.Find<ServiceEditorViewModel>().Models?.Count, nameof(ServiceCount));
            UpdateCount(ref _serviceControlCount, DependencyManager.Find<ServiceControlEditorViewModel>().Models?.Count, nameof(ServiceControlCount));
            UpdateCount(ref _extensionCount, DependencyManager.Find<FileExtensionEditorViewModel>().Models?.Count, nameof(ExtensionCount));
            UpdateCount(ref _installExecuteCount, DependencyManager.Find<InstallExecuteSequenceEditorViewModel>().Models?.Count, nameof(InstallExecuteCount));
            UpdateCount(ref _customActionCount, DependencyManager.Find<CustomActionsEditorViewModel>().Models?.Count, nameof(CustomActionCount));
            UpdateCount(ref _odbcDataSourceCount, DependencyManager.Find<ODBCDataSourceEditorViewModel>().Models?.Count, nameof(ODBCDataSourceCount));
            UpdateCount(ref _odbcDriverCount, DependencyManager.Find<ODBCDriverEditorViewModel>().Models?.Count, nameof(ODBCDriverCount));
            UpdateCount(ref _mergeModuleCount, DependencyManager.Find<MergeModuleEditorViewModel>().Models?.Count, nameof(MergeModuleCount));
            UpdateCount(ref _environmentVariableCount, DependencyManager.Find<EnvironmentVariablesEditorViewModel>().Models?.Count, nameof(EnvironmentVariableCount));
            UpdateCount(ref _appSearchCount, DependencyManager.Find<AppSearchEditorViewModel>().Models?.Count, nameof(AppSearchCount));
            UpdateCount(ref _upgradeCount, DependencyManager.Find<UpgradeEditorViewModel>().Models?.Count, nameof(UpgradeCount));
            UpdateCount(ref _shortcutCount, DependencyManager.Find<ShortcutEditorViewModel>().Models?.Count, nameof(ShortcutCount));
            UpdateCount(ref _iniFileCount, DependencyManager.Find<IniFileEditorViewModel>().Models?.Count, nameof(IniFileCount));
            // These three counts read raw table rows. With no open database or no such table, the
            // ?. chain yields null.
            UpdateCount(ref _registryCount, MsiDatabaseManager.GetDatabase()?.FindTable("Registry")?.Rows.Count, nameof(RegistryCount));
            UpdateCount(ref _fileCount, MsiDatabaseManager.GetDatabase()?.FindTable("File")?.Rows.Count, nameof(FileCount));
            UpdateCount(ref _featureCount, MsiDatabaseManager.GetDatabase()?.FindTable("Feature")?.Rows.Count, nameof(FeatureCount));
            UpdateCount(ref _propertyCount, DependencyManager.Find<PropertyEditorViewModel>().Models?.Count, nameof(PropertyCount));
        }

        /// <summary>
        /// The field is passed by ref so one helper can update any backing field. The lifted !=
        /// treats two nulls as equal, so going from null to 0 (cleaned to null) raises nothing,
        /// while going from 3 to 4 raises propertyName once.
        /// </summary>
        private void UpdateCount(ref int? field, int? newValue, string propertyName)
        {
            var cleaned = CountZeroNull(newValue);
            if (field != cleaned)
            {
                field = cleaned;
                OnPropertyChanged(propertyName);
            }
        }

        private void SwitchViews()
        {
            // Any value other than Grid switches to Grid. A setting that fails to parse reads as
            // Grid, so the first switch from it stores Single.
            if (ViewType == AdvancedEditorViewType.Grid)
            {
                ViewType = AdvancedEditorViewType.Single;
            }
            else 
            { 
                ViewType = AdvancedEditorViewType.Grid;
            }
        }
    }
}
