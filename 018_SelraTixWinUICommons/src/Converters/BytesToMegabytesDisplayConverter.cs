/*
 * Formats a byte count as megabyte text such as "3 MB", handing the arithmetic to one shared
 * BytesToMegabytesConverter instance.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace SelraTix.WinUI.Commons.Converters
{
    public partial class BytesToMegabytesDisplayConverter : IValueConverter
    {
        private static readonly BytesToMegabytesConverter BytesToMegabytesConverter = new();

        public object? Convert(object value, Type targetType, object parameter, string culture)
        {
            object? size = BytesToMegabytesConverter.Convert(value, targetType, parameter, culture);
            // A null input shows "-"; this test checks the original value, not the converted size.
            return (value == null) ? "-" : $"{size} MB";
        }

        public object? ConvertBack(object value, Type targetType, object parameter, string culture)
        {
            throw new NotImplementedException();
        }
    }
}
