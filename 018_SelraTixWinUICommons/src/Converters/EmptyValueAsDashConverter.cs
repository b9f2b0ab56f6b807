using Microsoft.UI.Xaml.Data;
using System;

namespace SelraTix.WinUI.Commons.Converters;

/// <summary>
/// Shows a dash for a missing value: null, or a string that is empty or only white space. Any other
/// value passes through unchanged.
/// </summary>
public class EmptyValueAsDashConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is null || value is string text && string.IsNullOrWhiteSpace(text))
        {
            return "-";
        }

        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
