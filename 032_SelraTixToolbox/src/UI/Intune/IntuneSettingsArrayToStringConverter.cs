/*
 * Converts between a string array and one semicolon-joined string for XAML bindings, showing a
 * dash or null for missing or empty arrays.
 */
using SelraTix.Commons;
using Microsoft.UI.Xaml.Data;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneSettingsArrayToStringConverter : IValueConverter
{
    /// <summary>
    /// When true, non-array or empty input displays as "-" instead of null.
    /// </summary>
    public bool NullAsDash
    {
        get; set;
    }

    public object? Convert(object? value, Type targetType, object? parameter, string language)
    {
        if (value is not string[] values)
            return NullAsDash ? "-" : null;
        if (values is null || values.Length == 0)
            return NullAsDash ? "-" : null;
        // For example, ["a","b"] becomes "a;b".
        return string.Join(";", values);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, string language)
    {
        if (value is not string text)
            return Array.Empty<string>();
        if (text.IsEmpty())
            return Array.Empty<string>();
        // Reverses Convert, so "a;b" yields ["a","b"].
        return text.Split(';');
    }
}
