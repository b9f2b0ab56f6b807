/*
 * Turns any value into a Visibility according to whether it carries content. A non-empty string or
 * any non-null non-string gives VisibilityWhenSet; null or an empty string gives
 * VisibilityWhenNotSet. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SelraTix.WPF.Commons.Converters
{
    public class VisibilityBasedOnContentConverter : IValueConverter
    {
        /// <summary>
        /// Defaults to Visible, while VisibilityWhenNotSet defaults to Collapsed. Example: "" gives
        /// Collapsed, while " " and 0 both give Visible.
        /// </summary>
        public Visibility VisibilityWhenSet { get; set; }
        public Visibility VisibilityWhenNotSet { get; set; } = Visibility.Collapsed;

        public object Convert(object? value, Type targetType, object parameter, CultureInfo culture)
        {
            var strValue = value as string;
            // Strings are handled separately, so an empty string counts as unset while any other
            // non-null value counts as set.
            if (strValue != null)
            {
                if (!string.IsNullOrEmpty(strValue))
                {
                    return VisibilityWhenSet;
                }
            }
            else if (value != null)
            {
                return VisibilityWhenSet;
            }
            return VisibilityWhenNotSet;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
