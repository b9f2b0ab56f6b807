/*
 * Decides whether a table-editor cell shows its tooltip. It returns true when the validation view
 * model reports errors for the cell's table, primary key and column, or when the cell is in
 * Modified state, and false otherwise.
 */
using SelraTix.Commons;
using SelraTix.Models;
using SelraTix.ViewModels;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelraTix.Converters
{
    public class IsCellTooltipDisplayedConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must be the DataGridCell itself, and the column header text serves as the
            // key of the cell within the row.
            DataGridCell cell = (DataGridCell)values[0];

            if (cell.DataContext is TableEditorRow && cell.Column is not null && cell.Column.Header is not null)
            {
                TableEditorRow editorRow = (TableEditorRow)cell.DataContext;
                TableEditorCell editorCell = editorRow[cell.Column.Header.ToString()];

                if (DependencyManager.Find<ICEValidationTableViewModel>().GetErrors(editorRow.Table.TableName, editorRow.PrimaryKey, editorCell.Column.ColumnName).IsNotEmpty())
                {
                    return true;
                }
                return editorCell.SessionState == SessionStateEnum.Modified;
            }
            // Cells whose data context is not a table-editor row, or whose column or header is
            // null, show no tooltip.
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
