/*
 * One-way XAML converter that shows an element only when the bound connection status equals
 * ConnectionStatus. Any other value, including input that is not a status, collapses the element,
 * and ConvertBack throws.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneTenantConnectionStatusConverter : IValueConverter
{
    /// <summary>
    /// If this is left null, no status matches, so everything collapses.
    /// </summary>
    public IntuneTenantAccount.IntuneConnectionStatus? ConnectionStatus { get; set; }

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is not IntuneTenantAccount.IntuneConnectionStatus connectionStatus)
        {
            return Visibility.Collapsed;
        }

        return connectionStatus == ConnectionStatus ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
