/*
 * Supplies ConvertBack for a one-way value converter; its result is a new NotSupportedException
 * object.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SelraTix.Converters
{
    public partial class IconConverter : IValueConverter
    {
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotSupportedException();
        }
    }
}
