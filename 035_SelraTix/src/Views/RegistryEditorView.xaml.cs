/*
 * Code-behind for a WPF registry editor control that gets its RegistryEditorViewModel from
 * DependencyManager and ends inline editing through FinishEditingRegistryCommand. Editing finishes
 * when an edit box loses focus or when a mouse press anywhere in the control lands outside a
 * TextBox. In both cases the command runs only if it reports it can execute, and the event is
 * marked handled. A right-click selects a tree item only while the command exists and cannot
 * execute.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for RegistryEditorView.xaml
    /// </summary>
    public partial class RegistryEditorView : UserControl
    {
        public RegistryEditorView()
        {
            InitializeComponent();

            DataContext = DependencyManager.Find<RegistryEditorViewModel>();

            // PreviewMouseDown tunnels down from this control, so the handler sees each press
            // inside it before the clicked element does.
            PreviewMouseDown += Anywhere_MouseDown;
        }

        private RegistryEditorViewModel ViewModel
        {
            get { return DataContext as RegistryEditorViewModel; }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ViewModel.Commands.FinishEditingRegistryCommand?.CanExecute(null) ?? false)
            {
                e.Handled = true;

                ViewModel.Commands.FinishEditingRegistryCommand?.Execute(null);
            }
        }

        private void Anywhere_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HitTestResult Hit = VisualTreeHelper.HitTest(this, e.GetPosition(this));

            // FindAncestor walks up from the hit visual, so a click on a TextBox's inner parts
            // still counts as inside the box; a null hit gives no box.
            TextBox box = Hit == null ? null : VisualTreeHelpers.FindAncestor<TextBox>(Hit.VisualHit);

            if (box == null && (ViewModel.Commands.FinishEditingRegistryCommand?.CanExecute(null) ?? false))
            {
                e.Handled = true;

                ViewModel.Commands.FinishEditingRegistryCommand?.Execute(null);
            }
        }

        private void TreeViewItem_RightMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The ?? true makes a missing command block selection, so the item is selected only
            // when the command exists and returns false.
            if (!(ViewModel.Commands.FinishEditingRegistryCommand?.CanExecute(null) ?? true))
            {
                ((TreeViewItem)sender).IsSelected = true;
            }
        }

        private void OnRegistryEditorTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
            ((TextBox)sender).Focus();
        }

        private void OnRegistryEditorTextBoxLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            textBox.CaptureMouse();

            textBox.CaretIndex = textBox.GetCharacterIndexFromPoint(Mouse.GetPosition(textBox), snapToText: true);

            textBox.SelectionLength = 0;
        }

        private void registryEditorTreeView_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Handling the request stops the tree from scrolling items into view.
            e.Handled = true;
        }
    }
}
