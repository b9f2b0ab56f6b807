/*
 * Chooses a row template from an EntraIDTenant.TenantStatus value. Each of the four templates is
 * set from XAML. Both SelectTemplateCore overloads pass to DoSelectTemplate and ignore the
 * container.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Tenants
{
    internal class TenantStatusDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NotConnectedTemplate { get; set; }

        public DataTemplate ConnectingTemplate { get; set; }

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

        /// <summary>
        /// The result is never null. An item that is not a status, an unknown status value, or a
        /// status whose template was never set all get the shared Empty template. For example,
        /// Connecting with ConnectingTemplate unset returns Empty.
        /// </summary>
        private DataTemplate DoSelectTemplate(object item)
        {
            if (item is EntraIDTenant.TenantStatus status)
            {
                switch (status)
                {
                    case EntraIDTenant.TenantStatus.NotConnected:
                        return NotConnectedTemplate ?? Empty;
                    case EntraIDTenant.TenantStatus.Connecting:
                        return ConnectingTemplate ?? Empty;
                    case EntraIDTenant.TenantStatus.Connected:
                        return ConnectedTemplate ?? Empty;
                    case EntraIDTenant.TenantStatus.Error:
                        return ErrorTemplate ?? Empty;
                    default:
                        return Empty;
                }
            }
            else
            {
                return Empty;
            }
        }

        /// <summary>
        /// A single blank template is shared by every instance and stands in for any missing
        /// template.
        /// </summary>
        private static readonly DataTemplate Empty = new DataTemplate();
    }
}
