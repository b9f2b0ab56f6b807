using SelraTix.WPF.Commons;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SelraTix.UI.Registry
{
    public partial class RegistryEditorView : UserControl
    {
        /// <summary>
        /// Preview handler so clicks outside a text box end registry editing before any child
        /// control reacts to the click.
        /// </summary>
        public RegistryEditorView()
        {
            InitializeComponent();
            PreviewMouseDown += Anywhere_MouseDown;
        }
        private RegistryEditorViewModel ViewModel
        {
            get { return DataContext as RegistryEditorViewModel; }
        }
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // A lost focus ends the edit only when the command allows it, so an idle view does not
            // mark the event handled.
            if (ViewModel.Commands.FinishEditingRegistryCommand?.CanExecute(null) == true)
            {
                e.Handled = true;
                ViewModel.Commands.FinishEditingRegistryCommand?.Execute(null);
            }
        }
        private void Anywhere_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests the click point, then walks up from the hit visual to find an enclosing
            // TextBox.
            var result = VisualTreeHelper.HitTest(this, e.GetPosition(this));
            var TextBoxUnderMouse = result == null ? null : VisualTreeHelpers.FindAncestor<TextBox>(result.VisualHit);
            // Clicks inside a text box keep the edit open; any other click commits it and is
            // swallowed.
            if (TextBoxUnderMouse == null)
            {
                if (ViewModel.Commands.FinishEditingRegistryCommand?.CanExecute(null) == true)
                {
                    e.Handled = true;
                    ViewModel.Commands.FinishEditingRegistryCommand?.Execute(null);
                }
            }
        }
        private void TreeViewItem_RightMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Selects on right click only while no edit can be finished, since an open editor's
            // preview handler already swallows the click.
            if (ViewModel.Commands.FinishEditingRegistryCommand?.CanExecute(null) == false)
            {
                // Allows any way of selecting the tree view item with the right mouse button
                //   The PreviewMouseRightButtonDown event in the style does not occur if we have not editor is open,
                //   But if there is an editor open, the RightMouseDown event does not occur, but we still want to
                //   select the item also;
                ((TreeViewItem)sender).IsSelected = true;
            }
        }
        /// <summary>
        /// Newly shown editor text boxes start with focus and all text selected, so typing replaces
        /// the old value.
        /// </summary>
        private void OnRegistryEditorTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
            ((TextBox)sender).Focus();
        }
        /// <summary>
        /// Places the caret where the user clicked instead of keeping the select-all from loading.
        /// </summary>
        private void OnRegistryEditorTextBoxLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            textBox.CaptureMouse();                                                           // Capture the mouse
            textBox.CaretIndex = textBox.GetCharacterIndexFromPoint(Mouse.GetPosition(textBox), true);  // Set the caret position
            textBox.SelectionLength = 0;                                                      // Clear any selection
        }
        private void registryEditorTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The tree's selection is read-only to bindings; the view model's SelectedItem follows it.
            if (ViewModel != null)
            {
                ViewModel.SelectedItem = e.NewValue as RegistryTreeViewNode;
            }
        }
        /// <summary>
        /// Marking this handled stops the tree from scrolling to items that request to be shown.
        /// </summary>
        private void registryEditorTreeView_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Prevents the treeview content move when mouse wheel is scrolling
            e.Handled = true;
        }
    }
}
