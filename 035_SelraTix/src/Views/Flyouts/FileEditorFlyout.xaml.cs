/*
 * Code-behind for a flyout that borrows the FileEditorViewModel of the main window's
 * FileEditorView while open and hands it back on close. Each IsOpenChanged moves the view model
 * between the two editors, detaching it from one before attaching it to the other. It then
 * re-applies the captured selected item and file so the receiving editor shows the same selection.
 */
using SelraTix.Commons;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using MahApps.Metro.Controls;
using System;
using System.Windows;

namespace SelraTix.Views.Flyouts
{
    /// <summary>
    /// Interaction logic for FileEditorFlyout.xaml
    /// </summary>
    public partial class FileEditorFlyout : Flyout
    {
        public FileEditorFlyout()
        {
            InitializeComponent();

            DataContext = DependencyManager.Find<FileFlyoutController>();
            // Starts unbound, since the inner editor only gets a view model while the flyout is
            // open.
            fileEditor.DataContext = null;

            IsOpenChanged += new RoutedEventHandler(OnOpenedChanged);
        }

        public void OnOpenedChanged(object sender, EventArgs args)
        {
            var smartUIView = VisualTreeHelpers.FindVisualChild<SmartUIView>(WindowManager.GetMainWindow());
            // A null IsChecked counts as unchecked; when checked, closing skips restoring the
            // selection and switching to the file editor.
            var featuresOverviewMenu = smartUIView.FeaturesOverviewViewMenu.IsChecked ?? false;

            var activeFileEditorView = VisualTreeHelpers.FindVisualChild<FileEditorView>(WindowManager.GetMainWindow());
            if (IsOpen)
            {
                var viewModel = activeFileEditorView.DataContext as FileEditorViewModel;
                var selectedItem = viewModel.SelectedItem;
                var selectedFile = viewModel.SelectedFile;

                // Selection is read first, then the old view is cleared so the view model is bound
                // to only one editor at a time.
                activeFileEditorView.DataContext = null;

                fileEditor.DataContext = viewModel;
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = true;
                }

                viewModel.FocusOnSelectionChanged();
                viewModel.SelectedFile = selectedFile;
            }
            else
            {
                var viewModel = fileEditor.DataContext as FileEditorViewModel;
                var selectedItem = viewModel.SelectedItem;
                var selectedFile = viewModel.SelectedFile;

                fileEditor.DataContext = null;

                activeFileEditorView.DataContext = viewModel;
                if (!featuresOverviewMenu)
                {
                    if (selectedItem != null)
                    {
                        selectedItem.IsSelected = true;
                    }

                    viewModel.FocusOnSelectionChanged();
                    viewModel.SelectedFile = selectedFile;

                    smartUIView.SelectFileEditor();
                }
            }
        }
    }
}
