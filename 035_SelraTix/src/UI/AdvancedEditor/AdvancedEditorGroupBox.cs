using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SelraTix.Commons;
using SelraTix.UI.AppSearch;
using SelraTix.UI.CustomActions;
using SelraTix.UI.EnvVars;
using SelraTix.UI.FeatureOverview;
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
using SelraTix.UI.Upgrade;
using SelraTix.ViewModels;
using SelraTix.Views;

namespace SelraTix.UI.AdvancedEditor
{
    /// <summary>
    /// One editor of the advanced editor, chosen by its Name (the name of its menu entry): the
    /// editor's compact view is shown while the advanced editor shows all editors (Grid) and its
    /// full view while it shows one (Single), with the editor's flyouts beside them; the data
    /// context is the editor's view model.
    /// </summary>
    public class AdvancedEditorGroupBox : GroupBox
    {
        private static readonly IReadOnlyDictionary<string, Editor> Editors = new Dictionary<string, Editor>
        {
            ["GeneralInfoEditor"] = new Editor("General Information", () => DependencyManager.Find<GeneralInformationViewModel>(), null, () => new GeneralInformationView()),
            ["UninstallOrChangeProgramsEditor"] = new Editor("Uninstall or Change Programs", () => DependencyManager.Find<UninstallOrChangeProgramsViewModel>(), null, () => new UninstallOrChangeProgramsView()),
            ["SummaryInformationEditor"] = new Editor("Summary Information", () => DependencyManager.Find<SummaryInformationViewModel>(), null, () => new SummaryInformationView()),
            ["FileEditor"] = new Editor("Files", () => DependencyManager.Find<FileEditorViewModel>(), null, () => new FileEditorView(), Fly(() => new SelraTix.UI.FileEditor.FileEditorFlyout(), "FileFlyoutController.IsFlyoutOpened")),
            ["RegistryEditor"] = new Editor("Registry", () => DependencyManager.Find<RegistryEditorViewModel>(), null, () => new RegistryEditorView(), Fly(() => new RegistryEditorFlyout(), "RegistryFlyoutController.IsFlyoutOpened")),
            ["FeatureOverviewEditor"] = new Editor("Features", () => DependencyManager.Find<FeatureOverviewViewModel>(), null, () => new FeatureOverviewGroupBox()),
            ["ShortcutEditor"] = new Editor("Shortcuts", () => DependencyManager.Find<ShortcutEditorViewModel>(), () => new ShortcutEditorQuickView(), () => new ShortcutEditorView(), Fly(() => new ShortcutEditorFlyout())),
            ["IniFileEditor"] = new Editor("INI Files", () => DependencyManager.Find<IniFileEditorViewModel>(), () => new IniFileEditorQuickView(), () => new IniFileEditorView(), Fly(() => new IniFileEditorFlyout())),
            ["ApplicationSearchEditor"] = new Editor("Application Search", () => DependencyManager.Find<AppSearchEditorViewModel>(), () => new ApplicationSearchEditorQuickView(), () => new AppSearchEditorView(), Fly(() => new AppSearchEditorFlyout())),
            ["EnvironmentVariablesEditor"] = new Editor("Environment Variables", () => DependencyManager.Find<EnvironmentVariablesEditorViewModel>(), () => new EnvironmentVariablesEditorQuickView(), () => new EnvironmentVariablesEditorView(), Fly(() => new EnvironmentVariablesEditorFlyout())),
            ["UpgradeEditor"] = new Editor("Upgrade", () => DependencyManager.Find<UpgradeEditorViewModel>(), () => new UpgradeEditorQuickView(), () => new UpgradeEditorView(), Fly(() => new UpgradeEditorFlyout())),
            ["MergeModuleEditor"] = new Editor("Merge Modules", () => DependencyManager.Find<MergeModuleEditorViewModel>(), () => new MergeModuleEditorQuickView(), () => new MergeModuleEditorView(), Fly(() => new MergeModuleEditorFlyout())),
            ["CustomActionEditor"] = new Editor("Custom Actions", () => DependencyManager.Find<CustomActionsEditorViewModel>(), () => new CustomActionEditorQuickView(), () => new CustomActionEditorView(), Fly(() => new CustomActionEditorFlyout()), Fly(() => new CustomActionEditorMPFlyout(), "IsCustomActionEditorMPFlyoutOpened"), Fly(() => new CustomActionEditorIESFlyout(), "InstallExecuteSequenceFlyoutController.IsFlyoutOpened")),
            ["InstallExecuteSequenceEditor"] = new Editor("Install Execute Sequence", () => DependencyManager.Find<InstallExecuteSequenceEditorViewModel>(), () => new InstallExecuteSequenceEditorQuickView(), () => new InstallExecuteSequenceEditorView(), Fly(() => new InstallExecuteSequenceEditorFlyout())),
            ["ODBCSourceEditor"] = new Editor("ODBC Data Sources", () => DependencyManager.Find<ODBCDataSourceEditorViewModel>(), () => new ODBCSourceEditorQuickView(), () => new ODBCSourceEditorView(), Fly(() => new ODBCSourceEditorFlyout())),
            ["ODBCDriverEditor"] = new Editor("ODBC Drivers", () => DependencyManager.Find<ODBCDriverEditorViewModel>(), () => new ODBCDriverEditorQuickView(), () => new ODBCDriverEditorView(), Fly(() => new ODBCDriverEditorFlyout())),
            ["ServiceEditor"] = new Editor("Services", () => DependencyManager.Find<ServiceEditorViewModel>(), () => new ServiceEditorQuickView(), () => new ServiceEditorView(), Fly(() => new ServiceEditorFlyout())),
            ["ServiceControlEditor"] = new Editor("Service Control", () => DependencyManager.Find<ServiceControlEditorViewModel>(), () => new ServiceControlEditorQuickView(), () => new ServiceControlEditorView(), Fly(() => new ServiceControlEditorFlyout())),
            ["FileExtensionEditor"] = new Editor("File Extensions", () => DependencyManager.Find<FileExtensionEditorViewModel>(), () => new FileExtensionEditorQuickView(), () => new FileExtensionEditorView(), Fly(() => new FileExtensionFlyout())),
            ["PropertyEditor"] = new Editor("Properties", () => DependencyManager.Find<PropertyEditorViewModel>(), () => new PropertyEditorQuickView(), () => new PropertyEditorView(), Fly(() => new PropertyEditorFlyout())),
            ["TemplateEditor"] = new Editor("Templates", () => DependencyManager.Find<TemplateEditorViewModel>(), () => new TemplateEditorQuickView(), null, Fly(() => new TemplateEditorFlyout()), Fly(() => new TemplateEditorPowerShellFlyout(), "IsPowerShellFlyoutOpened")),
        };

        private bool _isEditorSelected;

        /// <summary>
        /// The editor's view model; null for a name the advanced editor does not know.
        /// </summary>
        public object ViewModel { get; private set; }

        /// <summary>
        /// True while its menu entry is checked; the view model is told (IsViewSelected), and in the
        /// Single view only the selected editor shows.
        /// </summary>
        public bool IsEditorSelected
        {
            get => _isEditorSelected;
            set
            {
                _isEditorSelected = value;
                ViewModel?.GetType().GetProperty("IsViewSelected")?.SetValue(ViewModel, value);
                UpdateVisibility();
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            if (!Editors.TryGetValue(Name, out var editor))
            {
                return;
            }

            Header = editor.Header;
            ViewModel = editor.ViewModel();
            DataContext = ViewModel;

            var content = new Grid();
            AddView(content, editor.QuickView, editor.View != null ? AdvancedEditorViewType.Grid : null);
            AddView(content, editor.View, editor.QuickView != null ? AdvancedEditorViewType.Single : null);
            foreach (var (flyout, isOpenPath) in editor.Flyouts)
            {
                var flyoutControl = flyout();
                flyoutControl.SetBinding(MahApps.Metro.Controls.Flyout.IsOpenProperty, new Binding(isOpenPath) { Source = ViewModel, Mode = BindingMode.TwoWay });
                content.Children.Add(flyoutControl);
            }

            Content = content;

            var advancedEditor = DependencyManager.Find<AdvancedEditorViewModel>();
            if (advancedEditor != null)
            {
                PropertyChangedEventManager.AddHandler(advancedEditor, (sender, args) => UpdateVisibility(), nameof(AdvancedEditorViewModel.ViewType));
            }

            UpdateVisibility();
        }

        /// <summary>
        /// Shows the view only in the given view type (always when none is given).
        /// </summary>
        private static void AddView(Panel content, Func<FrameworkElement> view, AdvancedEditorViewType? viewType)
        {
            if (view == null)
            {
                return;
            }

            var element = view();
            var advancedEditor = DependencyManager.Find<AdvancedEditorViewModel>();
            if (viewType != null && advancedEditor != null)
            {
                element.SetBinding(VisibilityProperty, new Binding(nameof(AdvancedEditorViewModel.ViewType))
                {
                    Source = advancedEditor,
                    Converter = new AdvancedEditorViewVisibilityConverter { ViewType = viewType.Value }
                });
            }

            content.Children.Add(element);
        }

        /// <summary>
        /// A flyout of the editor, open while the view model's property at the path is true.
        /// </summary>
        private static (Func<MahApps.Metro.Controls.Flyout>, string) Fly(Func<MahApps.Metro.Controls.Flyout> flyout, string isOpenPath = "IsFlyoutOpened")
        {
            return (flyout, isOpenPath);
        }

        private void UpdateVisibility()
        {
            var viewType = DependencyManager.Find<AdvancedEditorViewModel>()?.ViewType ?? AdvancedEditorViewType.Grid;
            Visibility = viewType == AdvancedEditorViewType.Grid || IsEditorSelected ? Visibility.Visible : Visibility.Collapsed;
        }

        private sealed class Editor
        {
            public Editor(string header, Func<object> viewModel, Func<FrameworkElement> quickView, Func<FrameworkElement> view, params (Func<MahApps.Metro.Controls.Flyout>, string)[] flyouts)
            {
                Header = header;
                ViewModel = viewModel;
                QuickView = quickView;
                View = view;
                Flyouts = flyouts;
            }

            public string Header { get; }

            public Func<object> ViewModel { get; }

            public Func<FrameworkElement> QuickView { get; }

            public Func<FrameworkElement> View { get; }

            public IReadOnlyList<(Func<MahApps.Metro.Controls.Flyout> Flyout, string IsOpenPath)> Flyouts { get; }
        }
    }
}
