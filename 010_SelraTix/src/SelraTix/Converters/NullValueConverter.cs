using System;
using System.Globalization;
using System.Windows.Data;

namespace SelraTix.Converters
{
    /// <summary>
    /// Shows a database null (null or DBNull) as empty text and writes empty text back as null, so
    /// clearing a cell stores a null value.
    /// </summary>
    public class NullValueConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null || value is DBNull ? string.Empty : value;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string text && text.Length == 0 ? null : value;
        }
    }
}
