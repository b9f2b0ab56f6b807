/*
 * Plain data holder for one account's tenant and user details plus logo bytes, with no behaviour
 * or validation of its own.
 */
using pmpc.appcatbroker.sdk.Models;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SelraTix.Toolbox.UI.PMPC
{
    public class PMPCAccountSettings
    {
        public string AccountIdentifier { get; set; }
        public string TenantName { get; set; }
        public string UserName { get; set; }
        public string TenantId { get; set; }
        public byte[] Logo { get; set; }
    }
}
