using Microsoft.UI.Xaml.Data;
using System;

namespace SelraTix.WinUI.Commons.Converters;

/// <summary>
/// Formats a DateTime or DateTimeOffset with the format string given as parameter ("G",
/// "yyyy-MMM-dd"...), or with the default format when there is none. Other values, null included,
/// pass through unchanged.
/// </summary>
public class DateFormatConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        var format = parameter as string;
        return value switch
        {
            DateTime dateTime => dateTime.ToString(format),
            DateTimeOffset dateTimeOffset => dateTimeOffset.ToString(format),
            _ => value,
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
