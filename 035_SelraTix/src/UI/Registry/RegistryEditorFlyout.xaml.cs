using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.Presentation;
using System;
using System.Windows;

namespace SelraTix.UI.Registry
{
    /// <summary>
    /// A Flyout containing the RegistryEditorView with the RegistryFlyoutController as its DataContext.
    /// Moves the registry editor view model from the tabbed registry editor of the main window into this flyout
    /// while it is open, and back when it closes.
    /// </summary>
    public partial class RegistryEditorFlyout : Flyout
    {
        public RegistryEditorFlyout()
        {
            InitializeComponent();
            DataContext = DependencyManager.Find<RegistryFlyoutController>();
            // No view model is shown here until the flyout opens and takes it from the tabbed
            // editor.
            RegistryEditor.DataContext = null;
            IsOpenChanged += OnOpenedChanged;
        }

        /// <summary>
        /// Moves one RegistryEditorViewModel between the two views, so exactly one view is bound to
        /// it at a time.
        /// </summary>
        public void OnOpenedChanged(object sender, EventArgs args)
        {
            // <Main Window> - <Registry Editor> - <*Tabbed Registry Editor* / <this>>
            var registryEditorInTabbedEditor = WPF.Commons.VisualTreeHelpers.FindVisualChild<RegistryEditorView>(WindowManager.GetMainWindow());

            if (IsOpen)  // transfer context to flyout
            {
                var viewModelOfEditor = registryEditorInTabbedEditor.DataContext as RegistryEditorViewModel;
                // Selection is read before unbinding, since clearing the old DataContext can reset
                // the selection held in the view model.
                var selectedItemOfEditor = viewModelOfEditor.SelectedItem;
                var selectedRegistryOfEditor = viewModelOfEditor.SelectedRegistry;
                registryEditorInTabbedEditor.DataContext = null;
                RegistryEditor.DataContext = viewModelOfEditor;
                // Reapplied after binding so the new view shows the same tree item and registry as
                // before.
                if (selectedItemOfEditor != null) selectedItemOfEditor.IsSelected = true;
                viewModelOfEditor.SelectedRegistry = selectedRegistryOfEditor;
            }
            else  // revert context to tabbed registry editor
            {
                var viewModelOfEditor = RegistryEditor.DataContext as RegistryEditorViewModel;
                var selectedItemOfEditor = viewModelOfEditor.SelectedItem;
                var selectedRegistryOfEditor = viewModelOfEditor.SelectedRegistry;
                RegistryEditor.DataContext = null;
                registryEditorInTabbedEditor.DataContext = viewModelOfEditor;
                if (selectedItemOfEditor != null) selectedItemOfEditor.IsSelected = true;
                viewModelOfEditor.SelectedRegistry = selectedRegistryOfEditor;
            }
        }
    }
}
