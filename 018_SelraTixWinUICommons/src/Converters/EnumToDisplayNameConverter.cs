using Microsoft.UI.Xaml.Data;
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace SelraTix.WinUI.Commons.Converters;

/// <summary>
/// Shows an enum value by the Name of its [Display] attribute, or by its member name when it has
/// none. Values that are not enums pass through unchanged.
/// </summary>
public class EnumToDisplayNameConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is not Enum enumValue)
        {
            return value;
        }

        var field = enumValue.GetType().GetField(enumValue.ToString());
        return field?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? enumValue.ToString();
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
