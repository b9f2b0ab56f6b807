/*
 * Provides one-way binding converters that turn text into an absolute Uri or tab-free text, and
 * turn whether a value has content into one of two configurable Visibility values. Unsupported
 * input gives null or the not-set value instead of an error during conversion.
 */
#region Usings
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using SelraTix.Commons;
using System;
using System.Collections;
using System.Collections.Generic;
#endregion

namespace SelraTix.WinUI.Commons.Converters;

public class StringToUriConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // Relative text such as a bare path fails TryCreate with UriKind.Absolute and yields null,
        // as does any value that is not a string.
        if (value is string text && Uri.TryCreate(text, UriKind.Absolute, out Uri uri))
        {
            return uri;
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}

public class TabToSpacesConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is string text)
        {
            // Each tab becomes exactly four spaces with no tab-stop alignment, so a tab after
            // three characters still adds four spaces.
            return text.Replace("\t", "    ");
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}

public class VisibilityBasedOnContentConverter : IValueConverter
{
    public Visibility VisibilityWhenSet { get; set; }
    /// <summary>
    /// VisibilityWhenSet defaults to Visible, the enum's zero value, so swapping the two properties
    /// inverts the converter.
    /// </summary>
    public Visibility VisibilityWhenNotSet { get; set; } = Visibility.Collapsed;

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // A string is matched before ICollection, and any other non-null value, such as a double
        // 0, counts as set; an int counts only when positive, so both 0 and -3 give
        // VisibilityWhenNotSet.
        switch (value)
        {
            case string text:
                if (!string.IsNullOrEmpty(text))
                {
                    return VisibilityWhenSet;
                }
                else
                {
                    return VisibilityWhenNotSet;
                }

            case ICollection collection:
                if (collection.Count > 0)
                {
                    return VisibilityWhenSet;
                }
                else
                {
                    return VisibilityWhenNotSet;
                }

            case int count:
                if (count > 0)
                {
                    return VisibilityWhenSet;
                }
                else
                {
                    return VisibilityWhenNotSet;
                }

            case null:
                return VisibilityWhenNotSet;

            default:
                return VisibilityWhenSet;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
