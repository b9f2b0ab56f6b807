/*
 * Places a GUID editing box with a square generator button over a data grid cell, sizing both from
 * the cell. BeforeShow positions and sizes the window, AfterShow focuses the text box and selects
 * text based on the typed input, and GetSelectedText reports the text box selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.Views
{
    public partial class GuidDataGridCellEditingControl : BaseDataGridCellEditingControl
    {
        public GuidDataGridCellEditingControl()
        {
            InitializeComponent();
        }

        protected override void BeforeShow(Control cell, string inputText = null)
        {
            var presentationSource = PresentationSource.FromVisual(cell);
            var location = cell.PointToScreen(new Point(0, 0));
            // PointToScreen gives device pixels; dividing by the DPI scale in M11 and M22 turns
            // them into the window's device-independent units, e.g. 300 px at 150% scale becomes
            // 200. Top is also raised by 2 pixels.
            Left = location.X / presentationSource.CompositionTarget.TransformToDevice.M11;
            Top = (location.Y - 2) / presentationSource.CompositionTarget.TransformToDevice.M22;

            // The cell height is rounded up before HeightIncrement is added, and the button uses
            // this height for its width too, which keeps it square.
            var height = Math.Ceiling(cell.ActualHeight) + HeightIncrement;

            EditingTextBox.MinHeight = 0;
            EditingTextBox.Height = height;
            EditingTextBox.FontSize = cell.FontSize;

            GUIDGeneratorBtn.Height = height;
            GUIDGeneratorBtn.Width = height;
            GUIDGeneratorBtn.FontSize = cell.FontSize;

            // The minimum width leaves room for the rounded cell width plus the square button and
            // its left and right borders.
            MinWidth = Math.Ceiling(cell.ActualWidth) + GUIDGeneratorBtn.Width + GUIDGeneratorBtn.BorderThickness.Left + GUIDGeneratorBtn.BorderThickness.Right;
        }

        protected override void AfterShow(Control cell, string inputText = null)
        {
            EditingTextBox.Focus();
            SelectTextInEditingTextBox(EditingTextBox, inputText);
        }

        protected override string GetSelectedText()
        {
            return EditingTextBox.SelectedText;
        }
    }
}
