/*
 * Shows a select-item editor over a data grid cell. BeforeShow aligns its text box with the cell
 * in WPF units, matches the text box and AvailableValueManagmentButton to the cell's font, and
 * gives the editor a minimum size that widens for wide cells. Double-clicking a row with the left
 * button finishes editing, and pressing the left button on the window lets the user drag it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelraTix.Views
{
    /// <summary>
    /// An inherited text box as custom cell editing element with editable IComboBox availbale values with key value pair.
    /// </summary>
    public partial class SelectItemDataGridCellEditingControl : BaseDataGridCellEditingControl
    {
        /// <summary>
        /// These are the starting size in WPF units. Only the width ever grows beyond them.
        /// </summary>
        private const double EditingWindowMinWidth = 375;
        private const double EditingWindowMinHeight = 324;

        public SelectItemDataGridCellEditingControl()
        {
            InitializeComponent();
        }


        protected override void BeforeShow(Control cell, string inputText = null)
        {
            var source = PresentationSource.FromVisual(cell);
            var objectPoint = cell.PointToScreen(new Point());
            var controlHeight = this.CalculateHeight(cell.FontSize);
            var heightOffset = this.CalculateHeightOffset(cell.ActualHeight, controlHeight);

            this.Left = ((objectPoint.X - this.MainBorder.Margin.Left - this.MainGrid.Margin.Left) / source.CompositionTarget.TransformToDevice.M11);
            this.Top = ((objectPoint.Y - this.MainBorder.Margin.Top - this.MainGrid.Margin.Top - heightOffset) / source.CompositionTarget.TransformToDevice.M22);

            this.EditingTextBox.MinHeight = 0;
            this.EditingTextBox.Height = controlHeight;
            this.EditingTextBox.FontSize = cell.FontSize;

            this.AvailableValueManagmentButton.MinHeight = 0;
            this.AvailableValueManagmentButton.Height = controlHeight;
            this.AvailableValueManagmentButton.FontSize = cell.FontSize;

            this.Width = EditingWindowMinWidth;
            this.Height = EditingWindowMinHeight;
            // A cell wider than the minimum widens the editor to the cell width plus its left
            // border plus 30, rounded up. For example, 400 + 1 > 375 gives a width of ceil(431) =
            // 431.
            if (cell.ActualWidth + cell.BorderThickness.Left > EditingWindowMinWidth)
            {
                this.Width = Math.Ceiling(cell.ActualWidth + cell.BorderThickness.Left + 30);
            }
        }

        protected override void AfterShow(Control cell, string inputText = null)
        {
            // move editing cursor to the last
            SelectTextInEditingTextBox(this.EditingTextBox, inputText);
        }


        protected override string GetSelectedText()
        {
            return this.EditingTextBox.SelectedText;
        }

        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a left double-click ends editing. Other buttons do nothing.
            if (e.ChangedButton == MouseButton.Left)
            {
                // done
                this.FinishEditing();
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove lets the user move the borderless editor by pressing the left button on it
            // and dragging.
            this.DragMove();
        }

    }
}
