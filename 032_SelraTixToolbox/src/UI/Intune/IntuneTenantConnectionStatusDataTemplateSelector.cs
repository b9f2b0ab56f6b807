/*
 * Picks one of four settable templates by the item's Intune connection status. Both
 * SelectTemplateCore overloads ignore the container and defer to one shared method.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneTenantConnectionStatusDataTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Shared blank template returned for items that are not a status, for unset templates and for
    /// unrecognised enum values, so the selector never hands back null.
    /// </summary>
    private static readonly DataTemplate Empty = new DataTemplate();

    public DataTemplate NotConnectedTemplate { get; set; }

    public DataTemplate LoadingTemplate { get; set; }

    public DataTemplate ConnectedTemplate { get; set; }

    public DataTemplate ErrorTemplate { get; set; }


    protected override DataTemplate SelectTemplateCore(object item)
    {
        return DoSelectTemplate(item);
    }

    protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
    {
        return DoSelectTemplate(item);
    }

    private DataTemplate DoSelectTemplate(object item)
    {
        if (item is not IntuneTenantAccount.IntuneConnectionStatus connectionStatus)
        {
            return Empty;
        }

        // Example: Loading with LoadingTemplate unset gives Empty rather than null.
        return connectionStatus switch
        {
            IntuneTenantAccount.IntuneConnectionStatus.NotConnected => NotConnectedTemplate ?? Empty,
            IntuneTenantAccount.IntuneConnectionStatus.Loading => LoadingTemplate ?? Empty,
            IntuneTenantAccount.IntuneConnectionStatus.Connected => ConnectedTemplate ?? Empty,
            IntuneTenantAccount.IntuneConnectionStatus.Error => ErrorTemplate ?? Empty,
            _ => Empty
        };
    }
}
