/*
 * Turns a tenant status into Visibility: Visible only when the bound value equals
 * ConnectionStatus, Collapsed for any other status, a non-status value, or an unset
 * ConnectionStatus; conversion back throws.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace SelraTix.Toolbox.UI.Tenants;

internal class TenantConnectionStatusConverter : IValueConverter
{
    public EntraIDTenant.TenantStatus? ConnectionStatus { get; set; }

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is EntraIDTenant.TenantStatus status)
        {
        }
        else
        {
            return Visibility.Collapsed;
        }

        return status == ConnectionStatus ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotSupportedException();
    }
}
