/*
 * Negates a boolean in both directions, so a two-way binding through it keeps working; a null or
 * non-bool value fails the cast and throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SelraTix.WPF.Commons.Converters
{
    public class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
