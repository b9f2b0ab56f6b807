/*
 * Converts a byte count into whole megabytes and back; the input can be any value whose text
 * parses as a long.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace SelraTix.WinUI.Commons.Converters
{
    public partial class BytesToMegabytesConverter : IValueConverter
    {
        public object? Convert(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
                return null;

            if (!long.TryParse(value.ToString(), out long bytes))
                return null;

            // The division is done in long arithmetic before the conversion, so 1,572,864 bytes
            // gives 1.0, not 1.5.
            return System.Convert.ToDouble(bytes / 1024 / 1024);
        }

        public object? ConvertBack(object value, Type targetType, object parameter, string language)
        {
            if (value is not double size)
                return null;

            if (double.IsNaN(size))
                return null;

            // The double is first rounded to the nearest long, then multiplied by 1,048,576.
            return System.Convert.ToInt64(size) * 1024 * 1024;
        }
    }
}
