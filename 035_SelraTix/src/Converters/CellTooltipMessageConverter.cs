/*
 * Builds the tooltip for a DataGrid cell from the validation view model. The cell's row and column
 * header locate the editor cell, and each validation error is added as its type and description,
 * one per line. With no errors, the tooltip shows the cell's original value instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using SelraTix.Commons;
using SelraTix.Database.Validation;
using SelraTix.Models;
using SelraTix.ViewModels;

namespace SelraTix.Converters
{
    public class CellTooltipMessageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            DataGridCell cell = values[0] as DataGridCell;
            string tooltipMessage = string.Empty;
            // Cells without a TableEditorRow data context, a column or a column header get an
            // empty tooltip.
            if (cell.DataContext is TableEditorRow row && cell.Column != null && cell.Column.Header != null)
            {
                TableEditorCell editorCell = row[cell.Column.Header.ToString()];

                // Errors are looked up by table name, row primary key and column name, through the
                // view model resolved from DependencyManager.
                ICollection<ICEValidationResult> errors =
                    DependencyManager
                    .Find<ICEValidationTableViewModel>()
                    .GetErrors(row.Table.TableName, row.PrimaryKey, editorCell.Column.ColumnName);

                if (errors.IsNotEmpty())
                {
                    foreach (ICEValidationResult error in errors)
                    {
                        tooltipMessage += error.ICEType.ToString() + ": " + error.Description;
                        // Puts a newline between entries but none after the last, so two errors
                        // give exactly two lines.
                        if (!errors.Last().Equals(error))
                        {
                            tooltipMessage += Environment.NewLine;
                        }
                    }
                }
                else
                {
                    // A null original value leaves just the label with nothing after it.
                    tooltipMessage = "Original value: " + row[cell.Column.Header.ToString()].OriginalValue?.ToString();
                }
            }
            return tooltipMessage;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
