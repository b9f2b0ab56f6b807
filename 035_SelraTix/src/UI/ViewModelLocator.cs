/*
 * Gives one place to reach each view model. Every property is a read-only getter that asks
 * DependencyManager for an instance of its type on each read, and nothing is stored or cached in
 * this class. DependencyManager decides which instance comes back and whether repeated reads share
 * it. Callers refer to the property names, not the type names, and several of those names differ
 * from their types.
 */
using SelraTix.ViewModels;
using SelraTix.Commons;
using SelraTix.UI.AdvancedEditor;
using SelraTix.UI.AppSearch;
using SelraTix.UI.CustomActions;
using SelraTix.UI.EnvVars;
using SelraTix.UI.FileEditor;
using SelraTix.UI.FileExtensions;
using SelraTix.UI.GeneralInfo;
using SelraTix.UI.IniFiles;
using SelraTix.UI.InstallExecuteSequence;
using SelraTix.UI.MergeModules;
using SelraTix.UI.ODBC;
using SelraTix.UI.Property;
using SelraTix.UI.Registry;
using SelraTix.UI.ServiceControl;
using SelraTix.UI.Services;
using SelraTix.UI.Shortcuts;
using SelraTix.UI.SummaryInfo;
using SelraTix.UI.Templates;
using SelraTix.UI.TitleBar;
using SelraTix.UI.Upgrade;
using SelraTix.UI.UninstallOrChangePrograms;
using SelraTix.UI.FeatureOverview;

namespace SelraTix.UI
{
    /// <summary>
    /// No constructor is declared, so the implicit parameterless one is the only way to create it.
    /// </summary>
    internal class ViewModelLocator
    {
        /// <summary>
        /// Nothing is looked up when the locator is created. Each type is resolved at the moment
        /// its property is read.
        /// </summary>
        public MainApplicationViewModel MainApplication { get { return DependencyManager.Find<MainApplicationViewModel>(); } }
        public MenuViewModel Menu { get { return DependencyManager.Find<MenuViewModel>(); } }
        /// <summary>
        /// Adding a view model means adding another getter of this shape. The property name chosen
        /// here is the name anything bound to it must use.
        /// </summary>
        public AdvancedEditorViewModel AdvancedEditor { get { return DependencyManager.Find<AdvancedEditorViewModel>(); } }
        public GeneralInformationViewModel GeneralInformation { get { return DependencyManager.Find<GeneralInformationViewModel>(); } }
        public UninstallOrChangeProgramsViewModel UninstallOrChangePrograms { get { return DependencyManager.Find<UninstallOrChangeProgramsViewModel>(); } }
        /// <summary>
        /// The property is named SummaryInfo while its type is SummaryInformationViewModel, so
        /// anything that reaches it by name must use SummaryInfo.
        /// </summary>
        public SummaryInformationViewModel SummaryInfo { get { return DependencyManager.Find<SummaryInformationViewModel>(); } }
        public FileEditorViewModel FileEditor { get { return DependencyManager.Find<FileEditorViewModel>(); } }
        public RegistryEditorViewModel RegistryEditor { get { return DependencyManager.Find<RegistryEditorViewModel>(); } }
        public FeatureOverviewViewModel FeatureOverview { get { return DependencyManager.Find<FeatureOverviewViewModel>(); } }
        public ShortcutEditorViewModel ShortcutEditor { get { return DependencyManager.Find<ShortcutEditorViewModel>(); } }
        public IniFileEditorViewModel IniFileEditor { get { return DependencyManager.Find<IniFileEditorViewModel>(); } }
        public AppSearchEditorViewModel AppSearchEditor { get { return DependencyManager.Find<AppSearchEditorViewModel>(); } }
        public EnvironmentVariablesEditorViewModel EnvironmentVariablesEditor { get { return DependencyManager.Find<EnvironmentVariablesEditorViewModel>(); } }
        public UpgradeEditorViewModel UpgradeEditor { get { return DependencyManager.Find<UpgradeEditorViewModel>(); } }
        public MergeModuleEditorViewModel MergeModuleEditor { get { return DependencyManager.Find<MergeModuleEditorViewModel>(); } }
        /// <summary>
        /// The property name is singular even though the type name is CustomActionsEditorViewModel.
        /// </summary>
        public CustomActionsEditorViewModel CustomActionEditor { get { return DependencyManager.Find<CustomActionsEditorViewModel>(); } }
        public InstallExecuteSequenceEditorViewModel InstallExecuteSequenceEditor { get { return DependencyManager.Find<InstallExecuteSequenceEditorViewModel>(); } }
        public PropertyEditorViewModel PropertyEditor { get { return DependencyManager.Find<PropertyEditorViewModel>(); } }
        public ODBCDataSourceEditorViewModel ODBCDataSourceEditor { get { return DependencyManager.Find<ODBCDataSourceEditorViewModel>(); } }
        public ODBCDriverEditorViewModel ODBCDriverEditor { get { return DependencyManager.Find<ODBCDriverEditorViewModel>(); } }
        public ServiceEditorViewModel ServiceEditor { get { return DependencyManager.Find<ServiceEditorViewModel>(); } }
        public ServiceControlEditorViewModel ServiceControlEditor { get { return DependencyManager.Find<ServiceControlEditorViewModel>(); } }
        public FileExtensionEditorViewModel FileExtensionEditor { get { return DependencyManager.Find<FileExtensionEditorViewModel>(); } }
        public TemplateEditorViewModel TemplateEditor { get { return DependencyManager.Find<TemplateEditorViewModel>(); } }
        public TableEditorViewModel TableEditor { get { return DependencyManager.Find<TableEditorViewModel>(); } }
        /// <summary>
        /// Warnings is the name under which WarningIndicatorViewModel is exposed.
        /// </summary>
        public WarningIndicatorViewModel Warnings { get { return DependencyManager.Find<WarningIndicatorViewModel>(); } }
        /// <summary>
        /// Unlike the properties above, these three keep the ViewModel suffix in their names.
        /// Renaming them to match the rest would break any string binding path that uses the
        /// current names.
        /// </summary>
        public AddTemplatePropertyViewModel AddTemplatePropertyViewModel { get { return DependencyManager.Find<AddTemplatePropertyViewModel>(); } }
        public AddTemplateRegistryViewModel AddTemplateRegistryViewModel { get { return DependencyManager.Find<AddTemplateRegistryViewModel>(); } }
        public AddTemplateCustomActionViewModel AddTemplateCustomActionViewModel { get { return DependencyManager.Find<AddTemplateCustomActionViewModel>(); } }
    }
}
