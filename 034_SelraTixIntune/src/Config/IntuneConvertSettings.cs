/*
 * Exposes one setting, the content prep tool folder. It is read from and written to the user value
 * of a key in the shared IntuneSettings store.
 */
using System;

namespace SelraTix.Intune.Config
{
    public class IntuneConvertSettings
    {
        private readonly IntuneSettings _intuneSettings;

        public IntuneConvertSettings(IntuneSettings intuneSettings) 
        {
            _intuneSettings = intuneSettings;
        }

        public string MSPrepToolFolder
        {
            get 
            {
                // Without a stored user value, the fixed per-user path is returned with its
                // %AppData% token still unexpanded.
                return _intuneSettings.Get<string>("Intune.Convert.MSPrepToolFolder", false) ?? "%AppData%\\SelraTix\\Microsoft-Win32-Content-Prep-Tool\\v1.8.7";
            }
            set { _intuneSettings.Set("Intune.Convert.MSPrepToolFolder", value, false); }
        }

    }
}
