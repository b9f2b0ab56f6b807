/*
 * Places an attribute editing control directly over a data grid cell and scales its parts to match
 * the cell. BeforeShow turns the cell's screen position into WPF units and sizes the text box, the
 * square HexDecSwitch and the AttributeMenu from the cell's font size. AfterShow pushes the
 * control back onto a visible screen and sets the text box selection from the input text.
 */
using SelraTix.Shared.Presentation;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// An inherited text box as custom cell editing element.
    /// </summary>
    public partial class AttributeDataGridCellEditingControl : BaseDataGridCellEditingControl
    {

        public AttributeDataGridCellEditingControl()
        {
            InitializeComponent();
        }


        protected override void BeforeShow(Control cell, string inputText = null)
        {
            var source = PresentationSource.FromVisual(cell);
            var objectPoint = cell.PointToScreen(new Point());
            var controlHeight = this.CalculateHeight(cell.FontSize);
            var heightOffset = this.CalculateHeightOffset(cell.ActualHeight, controlHeight);

            // PointToScreen returns device pixels, so dividing by the DPI scale in M11 and M22
            // gives WPF units. The margins are subtracted so that the inner text box, not the
            // outer border, sits on the cell: X 300, margins 10 and 5, scale 1.5 gives
            // (300-10-5)/1.5 = 190.
            this.Left = ((objectPoint.X - this.MainBorder.Margin.Left - this.MainGrid.Margin.Left) / source.CompositionTarget.TransformToDevice.M11);
            this.Top = ((objectPoint.Y - this.MainBorder.Margin.Top - this.MainGrid.Margin.Top - heightOffset) / source.CompositionTarget.TransformToDevice.M22);

            // MinHeight is reset first because a larger MinHeight would override the computed
            // Height.
            this.EditingTextBox.MinHeight = 0;
            this.EditingTextBox.Height = controlHeight;
            this.EditingTextBox.FontSize = cell.FontSize;

            this.HexDecSwitch.Height = controlHeight;
            this.HexDecSwitch.Width = controlHeight;
            this.HexDecSwitch.FontSize = cell.FontSize;

            this.AttributeMenu.FontSize = cell.FontSize;
        }

        protected override void AfterShow(Control cell, string inputText = null)
        {
            // move the window onto visible screen
            ShiftWindowOntoScreenHelper.ShiftWindowOntoScreen(this);

            // move editing cursor to the last
            SelectTextInEditingTextBox(this.EditingTextBox, inputText);
        }


        protected override string GetSelectedText()
        {
            return this.EditingTextBox.SelectedText;
        }
    }
}
