/*
 * Bundles the values of a MultiBinding into one object array. Convert returns a copy, so the
 * result is a separate array from the one passed in. ConvertBack expects an object array and hands
 * it back unchanged as the per-binding values.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SelraTix.WPF.Commons.Converters
{
    public class MultiBindingConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return (object[])value;
        }

    }
}
