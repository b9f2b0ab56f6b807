using System.Collections.Generic;

namespace SelraTix.Intune.Config
{
    /// <summary>
    /// Typed view over the shared IntuneSettings store; it holds no values of its own, so every
    /// read and write goes straight to the underlying keys.
    /// </summary>
    public class IntuneAuthSettings
    {
        private readonly IntuneSettings _intuneSettings;        
        
        public IntuneAuthSettings(IntuneSettings intuneSettings) 
        {
            _intuneSettings = intuneSettings;
        }

        public List<IntuneAccountSettings> Accounts
        {
            // The boolean passed to Get and Set picks between the user value (false) and the
            // default value (true) of the same key; ClientId, TenantId and Scopes show the default while the
            // user has none.
            get { return _intuneSettings.Get<List<IntuneAccountSettings>>("Intune.Auth.Tenants", false); }
            set { _intuneSettings.Set("Intune.Auth.Tenants", value, false); }
        }
        

        /// <summary>
        /// Same key as ClientId but read with true, so it returns the default even after the user
        /// has overridden it.
        /// </summary>
        public string DefaultClientId => _intuneSettings.Get<string>("Intune.Auth.ClientId", true);

        public string ClientId
        {
            get { return _intuneSettings.Get<string>("Intune.Auth.ClientId", false) ?? DefaultClientId; }
            set { _intuneSettings.Set("Intune.Auth.ClientId", value, false); }
        }

        public string DefaultTenantId => _intuneSettings.Get<string>("Intune.Auth.TenantId", true);

        public string TenantId
        {
            get { return _intuneSettings.Get<string>("Intune.Auth.TenantId", false) ?? DefaultTenantId; }
            set { _intuneSettings.Set("Intune.Auth.TenantId", value, false); }
        }

        /// <summary>
        /// The ".v2" suffix is part of the key, so values stored under any other scopes key are not
        /// read here.
        /// </summary>
        public string[] DefaultScopes => _intuneSettings.Get<string[]>("Intune.Auth.Scopes.v2", true);

        public string[] Scopes
        {
            get { return _intuneSettings.Get<string[]>("Intune.Auth.Scopes.v2", false) ?? DefaultScopes; }
            set { _intuneSettings.Set("Intune.Auth.Scopes.v2", value, false); }
        }
    }
}
