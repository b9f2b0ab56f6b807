using Microsoft.UI.Xaml.Data;
using System;

namespace SelraTix.WinUI.Commons.Converters;

/// <summary>
/// Formats the value with the composite format given as parameter, e.g. "{0:N0} MB". Without a
/// format the value's own text is shown.
/// </summary>
public class StringFormatConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (parameter is not string format || format.Length == 0)
        {
            return value?.ToString();
        }

        return string.Format(format, value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
