/*
 * Places a combo box editing window exactly over a grid cell and gives it focus. The base class
 * Show calls BeforeShow before the window appears and AfterShow after it, and its Ctrl+F handling
 * passes the combo box text from GetSelectedText to the search command.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for ComboBoxDataGridCellEditingControl.xaml
    /// </summary>
    public partial class ComboBoxDataGridCellEditingControl : BaseDataGridCellEditingControl
    {
        public ComboBoxDataGridCellEditingControl()
        {
            InitializeComponent();
        }

        /// <inheritdoc cref="BaseDataGridCellEditingControl" />
        protected override void BeforeShow(Control cell, string inputText = null)
        {
            PresentationSource source = PresentationSource.FromVisual(cell);
            Point point = cell.PointToScreen(new Point(0, 0));
            // PointToScreen returns device pixels but Left and Top are device-independent units,
            // so the DPI scale is divided out; at 150% scaling a screen X of 300 gives Left 200.
            Left = point.X/source.CompositionTarget.TransformToDevice.M11;
            Top = (point.Y-2)/source.CompositionTarget.TransformToDevice.M22;

            // A cell 20.3 high gives Math.Ceiling 21 plus 4, a combo box height of 25; MinHeight
            // is zeroed so a styled minimum cannot override it.
            double height = Math.Ceiling(cell.ActualHeight) + HeightIncrement;
            EditingComboBox.MinHeight = 0;
            EditingComboBox.Height = height;
            EditingComboBox.FontSize = cell.FontSize;
            MinWidth = Math.Ceiling(cell.ActualWidth);
        }

        protected override void AfterShow(Control cell, string inputText = null)
        {
            EditingComboBox.Focus();
        }

        /// <inheritdoc cref="BaseDataGridCellEditingControl" />
        protected override string GetSelectedText()
        {
            return EditingComboBox.Text;
        }
    }
}
