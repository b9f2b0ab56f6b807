/*
 * Maps an IntuneConvertItemState to a Visibility, so an element shows only while an item is
 * Opening or Converting. Converted, Error, null and non-state values all collapse it.
 */
using System;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneConvertItemProgressVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (!(value is IntuneConvertItem.IntuneConvertItemState state))
            return Visibility.Collapsed;

        if (state == IntuneConvertItem.IntuneConvertItemState.Opening || state == IntuneConvertItem.IntuneConvertItemState.Converting)
            return Visibility.Visible;

        return Visibility.Collapsed;
    }

    /// <summary>
    /// A TwoWay binding through this converter would throw here.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
