/*
 * Places a text box over a data grid cell, sized from the cell, and turns Enter pressed with left
 * Ctrl or left Shift into a line break inside the text instead of passing the key on. If the
 * editor is already visible when shown again, its current edit is cancelled before it moves to the
 * new cell.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelraTix.Views
{
    public partial class TextBoxDataGridCellEditingControl : BaseDataGridCellEditingControl
    {
        public TextBoxDataGridCellEditingControl()
        {
            InitializeComponent();
        }

        protected override void BeforeShow(Control cell, string inputText)
        {
            // An editor that is still showing for an earlier cell has its edit cancelled before it
            // is repositioned.
            if (IsVisible)
            {
                CancelEditing();
            }

            var presentationSource = PresentationSource.FromVisual(cell);
            var location = cell.PointToScreen(new Point(0, 0));
            Left = location.X / presentationSource.CompositionTarget.TransformToDevice.M11;
            Top = (location.Y - 2) / presentationSource.CompositionTarget.TransformToDevice.M22;

            var height = Math.Ceiling(cell.ActualHeight) + HeightIncrement;

            EditingTextBox.MinHeight = 0;
            EditingTextBox.Height = height;
            EditingTextBox.FontSize = cell.FontSize;

            // Only the rounded cell width sets the minimum, because this editor has no buttons
            // beside the text box.
            MinWidth = Math.Ceiling(cell.ActualWidth);

        }

        protected override void AfterShow(Control cell, string inputText = null)
        {
            SelectTextInEditingTextBox(EditingTextBox, inputText);
        }

        protected override string GetSelectedText()
        {
            return EditingTextBox.SelectedText;
        }

        protected override void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the left-hand Ctrl and Shift keys are checked; right-hand modifiers fall
            // through to the base handling.
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.LeftShift))
            {
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    // A NaN height lets the text box grow to fit the new line instead of keeping
                    // the cell's height.
                    EditingTextBox.Height = double.NaN;
                    // The caret position is saved before Text is replaced, so it can be set again
                    // relative to the insertion point.
                    var caretIndex = EditingTextBox.CaretIndex;
                    EditingTextBox.Text = EditingTextBox.Text.Insert(EditingTextBox.CaretIndex, Environment.NewLine);
                    // The caret moves past the whole two-character Environment.NewLine, so it
                    // lands after its carriage return and line feed.
                    EditingTextBox.CaretIndex = caretIndex + Environment.NewLine.Length;
                    return;
                }
            }

            // Every other key, including a plain Enter, goes to the base class handling.
            base.OnPreviewKeyDown(sender, e);
        }
    }
}
