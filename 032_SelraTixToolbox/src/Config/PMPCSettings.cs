using System.Collections.Generic;
using SelraTix.Commons.Config;
using SelraTix.Toolbox.UI.PMPC;

namespace SelraTix.Toolbox.Config
{
    /// <summary>
    /// Patch My PC accounts signed in to the Toolbox ("pmpc.config", the user's copy under
    /// %AppData%\SelraTix).
    /// </summary>
    public class PMPCSettings : AppSettingsConfig
    {
        public PMPCSettings()
            : base(null, "pmpc.config", @"%AppData%\SelraTix\pmpc.config", typeof(PMPCAccountSettings), typeof(List<PMPCAccountSettings>))
        {
        }

        public List<PMPCAccountSettings> Accounts
        {
            get => Get<List<PMPCAccountSettings>>("PMPC.Accounts");
            set => Set("PMPC.Accounts", value);
        }
    }
}
