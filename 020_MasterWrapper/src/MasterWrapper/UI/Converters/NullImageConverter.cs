/*
 * Passes any non-null binding value through unchanged and turns null into
 * DependencyProperty.UnsetValue; values are never converted back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MasterWrapper.UI.Converters
{
    public class NullImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // UnsetValue makes the binding fall back to the target property's fallback or
                // default value instead of null.
                return DependencyProperty.UnsetValue;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
