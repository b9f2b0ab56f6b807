/*
 * Makes releasing the right mouse button over a DataGrid cell select that cell's row and move
 * focus to the cell. With Shift or Ctrl held, an unselected row is added to the selection. Without
 * a modifier, the current cell and selection are cleared first. Right-clicking a row that is
 * already selected only focuses the cell.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelraTix.WPF.Commons.Behaviors
{
    public class DataGridSelectCellOnRightClickBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            this.AssociatedObject.MouseUp += this.AssociatedObject_MouseUp;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.MouseUp -= this.AssociatedObject_MouseUp;
        }

        private void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Right)
            {
                return;
            }

            // The element under the pointer is walked up to its containing cell and row; a release
            // where no cell contains it, such as on a header, changes nothing.
            var target = (Mouse.DirectlyOver as DependencyObject);
            if (target == null)
            {
                return;
            }

            var current = VisualTreeHelpers.FindAncestor<DataGridCell>(target);
            var rowContainer = VisualTreeHelpers.FindAncestor<DataGridRow>(target);

            if (current != null && rowContainer != null && !rowContainer.IsSelected)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || 
                    Keyboard.IsKeyDown(Key.RightShift) ||
                    Keyboard.IsKeyDown(Key.LeftCtrl) ||
                    Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    rowContainer.IsSelected = true;
                }
                else
                {
                    // Clearing the current cell and the selection before selecting makes the
                    // clicked row the only selected one.
                    this.AssociatedObject.CurrentCell = new DataGridCellInfo();
                    this.AssociatedObject.SelectedItems.Clear();
                    rowContainer.IsSelected = true;
                }

                current.Focus();
                // Returning here keeps the next block, whose condition is now true, from focusing
                // the cell a second time.
                return;
            }

            if (current != null && rowContainer != null && rowContainer.IsSelected)
            {
                current.Focus();
            }
        }
    }
}
