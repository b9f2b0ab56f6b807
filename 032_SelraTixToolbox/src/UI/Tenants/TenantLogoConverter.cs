/*
 * Turns a bound tenant logo value into an icon. A null value becomes a FontIcon with a fixed
 * placeholder glyph. Any other value becomes a 26 by 26 ImageIcon whose source
 * ImageHelpers.SetSource sets from that value. The conversion works one way only.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Controls;
using SelraTix.WinUI.Commons.Helpers;

namespace SelraTix.Toolbox.UI.Tenants
{
    internal class TenantLogoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
            {
                var fontIcon = new FontIcon();
                fontIcon.Glyph = "\uE753";
                return fontIcon;
            }
            else
            {
                var icon = new ImageIcon();
                icon.Width = 26;
                icon.Height = 26;
                // The value is passed on as it is, so the binding must supply something
                // ImageHelpers accepts.
                ImageHelpers.SetSource(icon, value);
                return icon;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // The binding must be one-way, because a two-way binding would reach this throw.
            throw new NotImplementedException();
        }
    }
}
