/*
 * Turns an editor view-type value into a Visibility for one-way bindings. The result is Visible
 * only when the value equals the configured ViewType, and Collapsed otherwise.
 */
#region

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion

namespace SelraTix.UI.AdvancedEditor;

public class AdvancedEditorViewVisibilityConverter : IValueConverter
{
    #region Properties

    public AdvancedEditorViewType ViewType { get; set; }

    #endregion

    #region Methods

    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // A null or non-enum value fails on the unboxing cast. Collapsed, unlike Hidden, also
        // frees the element's layout space.
        return (AdvancedEditorViewType)value == ViewType ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        throw new NotSupportedException("Only allows one way conversion");
    }

    #endregion
}
