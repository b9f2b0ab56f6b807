/*
 * Maps a boolean to one of two configurable Visibility values and back. Convert yields True only
 * for a boxed true, so null or non-bool input yields False. ConvertBack returns true only when the
 * value equals the True setting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SelraTix.WPF.Commons.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Both settings default to Visible, so with neither set, every input converts to Visible.
        /// </summary>
        public Visibility True { get; set; }

        public Visibility False { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? True : False;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility && EqualityComparer<Visibility>.Default.Equals((Visibility)value, True);
        }
    }
}
