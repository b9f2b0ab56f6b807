/*
 * Maps an integer property to a NumberBox's double Value, with null and NaN standing for each
 * other in the two directions.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace SelraTix.WinUI.Commons.Converters
{
    public partial class NumberBoxInt2DoubleConverter : IValueConverter
    {
        public object? Convert(object value, Type targetType, object parameter, string culture)
        {
            if (value == null)
                return double.NaN;
            return double.Parse(value.ToString());
        }

        public object? ConvertBack(object value, Type targetType, object parameter, string culture)
        {
            if (value is not double size)
                return null;
            if (double.IsNaN(size))
                return null;
            // Rounds to the nearest integer, with halves going to the even one: 2.5 becomes 2 and
            // 3.5 becomes 4.
            return System.Convert.ToInt32(size);
        }
    }
}
