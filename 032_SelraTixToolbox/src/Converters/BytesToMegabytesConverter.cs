/*
 * Converts a byte count to whole megabytes for binding and back, returning null when the value is
 * empty or its text does not parse as a long.
 */
using SelraTix.Commons;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SelraTix.Toolbox.Converters
{
    internal class BytesToMegabytesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.IsEmpty()) return null;
            if (!long.TryParse(value.ToString(), out long bytes)) return null;

            // Integer division drops the remainder, so 1,572,864 bytes becomes 1 rather than 1.5.
            long megabytes = bytes / 1024 / 1024;

            return megabytes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value.IsEmpty()) return null;
            if (!long.TryParse(value.ToString(), out long megabytes)) return null;

            // Because the forward step truncated, the round trip can lose bytes: 1 converts back
            // to 1,048,576, not the original 1,572,864.
            long bytes = megabytes * 1024 * 1024;

            return bytes;
        }
    }
}
