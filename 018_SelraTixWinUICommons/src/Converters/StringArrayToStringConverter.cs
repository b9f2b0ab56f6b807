/*
 * Joins a string array into one string and splits text back into an array, using the binding
 * parameter as separator when it is a string, otherwise ";".
 */
using System;
using System.Linq;
using Microsoft.UI.Xaml.Data;
using SelraTix.Commons;

namespace SelraTix.WinUI.Commons.Converters;

public class StringArrayToStringConverter : IValueConverter
{
    static readonly string Separator = ";";

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is not string[] strings)
            return null;

        // An empty array yields null, not an empty string.
        if (strings is null || strings.Length <= 0)
            return null;


        return string.Join(parameter as string ?? Separator, strings);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        if (value is not string text)
        {
            // Non-string input gives an empty array rather than null.
            return Array.Empty<string>();
        }

        if (text.IsEmpty())
        {
            return Array.Empty<string>();
        }

        string? separator = parameter as string ?? Separator;
        // Empty entries are kept, so "a;;b" splits into "a", "", "b".
        return text.Split(separator);
    }
}
