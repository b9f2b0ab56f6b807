/*
 * Turns a bound tenant logo into an icon: null gives a fixed font glyph, and anything else gives a
 * 26 by 26 ImageIcon whose source is set through ImageHelpers. ConvertBack throws, so bindings
 * must be one-way.
 */
using System;
using SelraTix.WinUI.Commons.Helpers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneTenantLogoConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value == null)
        {
            return new FontIcon { Glyph = "\uE753" };
        }

        var icon = new ImageIcon { Width = 26, Height = 26 };
        ImageHelpers.SetUseDecodePixelSize(icon, true);
        ImageHelpers.SetSource(icon, value);
        return icon;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
