/*
 * Chooses a DataGrid cell border brush: a modified or invalid cell gets the application's
 * selected-cell border brush resource, and any other cell is handed to a shared
 * NonSelectedCellBackgroundConverter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace SelraTix.Converters
{
    public class DelegatingCellBorderBrushConverter : IMultiValueConverter
    {
        private const string SelectedCellBorderBrush = "SelectedCellBorderBrush";

        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must supply the cell, then the modified flag, then the invalid flag, in
            // that order.
            var cell = (DataGridCell)values[0];
            var modified = (bool)values[1];
            var invalid = (bool)values[2];

            if (modified || invalid)
            {
                return (Brush)Application.Current.Resources[SelectedCellBorderBrush];
            }
            return NonSelectedCellBackgroundConverter.Convert(cell);
        }

        private static readonly NonSelectedCellBackgroundConverter NonSelectedCellBackgroundConverter = new();
        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();

    }
}
