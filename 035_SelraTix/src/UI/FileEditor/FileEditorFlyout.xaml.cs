/*
 * Moves the shared FileEditorViewModel between the main window's FileEditorView and the editor
 * inside this flyout whenever the flyout opens or closes, so that only one of the two views is
 * bound at a time. On each switch it captures the selected tree item and the selected file,
 * rebinds, and then sets both again on the model. When the flyout closes while the advanced view's
 * feature overview toggle is off, it also checks the file editor toggle.
 */
using System;
using System.Windows;
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;
using SelraTix.WPF.Commons;
using SelraTix.UI.AdvancedEditor;

namespace SelraTix.UI.FileEditor
{
    public partial class FileEditorFlyout : Flyout
    {
        public FileEditorFlyout()
        {
            InitializeComponent();
            DataContext = DependencyManager.Find<FileFlyoutController>();
            // The embedded editor starts unbound and receives the model only when the flyout
            // opens.
            FileEditor.DataContext = null;
            IsOpenChanged += OnOpenedChanged;
        }

        private void OnOpenedChanged(object sender, EventArgs args)
        {
            // The toggle state is read before any rebinding takes place.
            var advancedView = VisualTreeHelpers.FindVisualChild<AdvancedEditorView>(WindowManager.GetMainWindow(), null);
            var isFeatureOverviewChecked = advancedView.FeatureOverviewEditor.IsChecked ?? false;

            var editor = VisualTreeHelpers.FindVisualChild<FileEditorView>(WindowManager.GetMainWindow(), null);

            if (IsOpen)
            {
                // Selection is captured before the main view is unbound and set again after the
                // model has moved, so the flyout shows the same item and file.
                var model = editor.DataContext as FileEditorViewModel;
                var selectedItem = model.SelectedItem;
                var selectedFile = model.SelectedFile;

                editor.DataContext = null;
                FileEditor.DataContext = model;

                if (selectedItem != null)
                {
                    selectedItem.IsSelected = true;
                }

                model.SelectedFile = selectedFile;
            }
            else
            {
                var flyoutModel = FileEditor.DataContext as FileEditorViewModel;
                var selectedItem = flyoutModel.SelectedItem;
                var selectedFile = flyoutModel.SelectedFile;


                FileEditor.DataContext = null;
                editor.DataContext = flyoutModel;

                // With the feature overview active, the model still moves back, but the selection
                // is not re-applied and the file editor toggle is left as it is.
                if (!isFeatureOverviewChecked)
                {
                    if (selectedItem != null)
                    {
                        selectedItem.IsSelected = true;
                    }

                    flyoutModel.SelectedFile = selectedFile;
                    advancedView.FileEditor.IsChecked = true;
                }
            }
        }
    }
}
