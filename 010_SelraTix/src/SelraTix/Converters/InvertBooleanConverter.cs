/*
 * Negates a bool in both directions, so the conversion is its own inverse; a null or non-bool
 * value makes the cast throw.
 */
using System;
using System.Windows.Data;

namespace SelraTix.Converters
{
    public class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
