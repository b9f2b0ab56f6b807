/*
 * Maps a boolean to one of two configurable Visibility values, and maps back again.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SelraTix.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public Visibility True { get; set; }
        public Visibility False { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a boolean true, including null, yields the False value.
            return value is bool && (bool)value ? True : False;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a Visibility equal to True converts back to true.
            return value is Visibility && (Visibility)value == True;
        }
    }
}
