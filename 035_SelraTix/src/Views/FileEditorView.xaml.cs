/*
 * Code-behind for a WPF user control that gets its FileEditorViewModel from DependencyManager and
 * handles mouse, focus and selection events for a tree view and its inline edit boxes. A
 * right-click cancels directory editing and then selects the clicked item, and each tree selection
 * change is copied into the view model's SelectedItem.
 */
using SelraTix.Commons;
using SelraTix.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SelraTix.UI.FileEditor;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for FileEditorView.xaml
    /// </summary>
    public partial class FileEditorView : UserControl
    {
        public FileEditorView()
        {
            InitializeComponent();

            // ViewModel casts this with as, so it returns null if DataContext holds another type;
            // only the selection handler checks for that.
            DataContext = DependencyManager.Find<FileEditorViewModel>();
        }

        private FileEditorViewModel ViewModel
        {
            get { return DataContext as FileEditorViewModel; }
        }

        private void TreeViewItem_RightMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Cancels any directory edit in progress before selection moves; the null-conditional
            // skips it when the command is unset.
            ViewModel.CancelEditingDirectoryCommand?.Execute(null);

            ((TreeViewItem)sender).IsSelected = true;
        }

        /// <summary>
        /// Runs when an edit box appears, so typing replaces the whole name at once.
        /// </summary>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
            ((TextBox)sender).Focus();
        }

        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            textBox.CaptureMouse();

            // snapToText gives the nearest character index even when the click is past the text,
            // so the caret lands at the click point.
            textBox.CaretIndex = textBox.GetCharacterIndexFromPoint(Mouse.GetPosition(textBox), snapToText: true);

            // Clears the select-all made on load, so a click places a plain caret.
            textBox.SelectionLength = 0;
        }

        private void fileEditorTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The tree's selection is read-only to bindings; the view model's SelectedItem follows it.
            if (ViewModel != null)
            {
                ViewModel.SelectedItem = e.NewValue as DirectoryTreeNode;
            }
        }

        private void fileEditorTreeView_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled keeps the tree from scrolling to bring a selected or
            // focused item into view.
            e.Handled = true;
        }
    }
}
