/*
 * Exposes six default values as string properties, each read and written through a shared
 * IntuneSettings instance under a fixed key starting with "Intune.DefaultValues.". Nothing is
 * cached here: every get and set goes straight to that instance, so changes made elsewhere through
 * the same keys show up on the next read.
 */
namespace SelraTix.Intune.Config
{
    public class IntuneDefaultValueSettings
    {
        /// <summary>
        /// Supplied once by the constructor and never replaced, so all six properties work on the
        /// same store.
        /// </summary>
        private readonly IntuneSettings _intuneSettings;

        public IntuneDefaultValueSettings(IntuneSettings intuneSettings)
        {
            _intuneSettings = intuneSettings;
        }

        /// <summary>
        /// The v3 and v4 install and uninstall commands use separate keys, so setting one version's
        /// command leaves the other's unchanged.
        /// </summary>
        public string PSADTv3InstallCommand
        {
            get => _intuneSettings.Get<string>("Intune.DefaultValues.PSADTv3InstallCommand", false);
            set => _intuneSettings.Set("Intune.DefaultValues.PSADTv3InstallCommand", value, false);
        }

        public string PSADTv3UninstallCommand
        {
            get => _intuneSettings.Get<string>("Intune.DefaultValues.PSADTv3UninstallCommand", false);
            set => _intuneSettings.Set("Intune.DefaultValues.PSADTv3UninstallCommand", value, false);
        }

        public string PSADTv4InstallCommand
        {
            get => _intuneSettings.Get<string>("Intune.DefaultValues.PSADTv4InstallCommand", false);
            set => _intuneSettings.Set("Intune.DefaultValues.PSADTv4InstallCommand", value, false);
        }

        public string PSADTv4UninstallCommand
        {
            get => _intuneSettings.Get<string>("Intune.DefaultValues.PSADTv4UninstallCommand", false);
            set => _intuneSettings.Set("Intune.DefaultValues.PSADTv4UninstallCommand", value, false);
        }

        /// <summary>
        /// The getter and setter must use the same key string, or a value that was set would not be
        /// read back.
        /// </summary>
        public string PackagerValue
        {
            get => _intuneSettings.Get<string>("Intune.DefaultValues.PackagerValue", false);
            set => _intuneSettings.Set("Intune.DefaultValues.PackagerValue", value, false);
        }

        public string OwnerValue
        {
            get => _intuneSettings.Get<string>("Intune.DefaultValues.OwnerValue", false);
            set => _intuneSettings.Set("Intune.DefaultValues.OwnerValue", value, false);
        }
    }
}
