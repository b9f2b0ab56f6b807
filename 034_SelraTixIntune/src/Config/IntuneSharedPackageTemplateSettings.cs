/*
 * Maps each package template property onto a key under Intune.DefaultValues in the shared
 * IntuneSettings store, reading and writing only user values. On construction it rewrites two
 * known uninstall command values, replacing the quoted 'Uninstall' argument with the bare word,
 * and saves the store once if either changed. Getters add no fallback of their own.
 */
using System;

#pragma warning disable CS8600, CS8602, CS8604
namespace SelraTix.Intune.Config
{
    public class IntuneSharedPackageTemplateSettings : IIntunePackageTemplateSettings
    {
        private readonly IntuneSettings _intuneSettings;

        /// <summary>
        /// The rewrite runs on every construction. It is idempotent, because after the first save
        /// the stored values no longer match the old strings.
        /// </summary>
        public IntuneSharedPackageTemplateSettings(IntuneSettings intuneSettings)
        {
            _intuneSettings = intuneSettings;

            bool fixesApplied = false;

            // Uninstallation switch syntax corrections
            string psadtV3UninstallCommand = _intuneSettings.Get<string>("Intune.DefaultValues.PSADTv3UninstallCommand", false);
            // Only an exact, case-sensitive match is rewritten. For example,
            // Deploy-Application.exe -DeploymentType 'Uninstall' becomes Deploy-Application.exe
            // -DeploymentType Uninstall, while a value with other spacing or extra switches is
            // left alone.
            if (psadtV3UninstallCommand != null && psadtV3UninstallCommand.Equals("Deploy-Application.exe -DeploymentType 'Uninstall'"))
            {
                _intuneSettings.Set("Intune.DefaultValues.PSADTv3UninstallCommand", "Deploy-Application.exe -DeploymentType Uninstall", false);
                fixesApplied = true;
            }
            string psadtV4UninstallCommand = _intuneSettings.Get<string>("Intune.DefaultValues.PSADTv4UninstallCommand", false);
            // This is the same rewrite for the PSADTv4 command. Each check runs on its own, so
            // both can fire in one pass.
            if (psadtV4UninstallCommand != null && psadtV4UninstallCommand.Equals("Invoke-AppDeployToolkit.exe -DeploymentType 'Uninstall'"))
            {
                _intuneSettings.Set("Intune.DefaultValues.PSADTv4UninstallCommand", "Invoke-AppDeployToolkit.exe -DeploymentType Uninstall", false);
                fixesApplied = true;
            }

            // Saving only when a value changed avoids writing the config file on every
            // construction.
            if (fixesApplied)
            {
                _intuneSettings.Save(true, false);
            }
        }

        public string PSADTv3InstallCommand
        {
            // No ?? fallback is applied here, unlike ClientId or MaximumConcurrency, so the caller
            // sees whatever Get returns for an unset key.
            get { return _intuneSettings.Get<string>("Intune.DefaultValues.PSADTv3InstallCommand", false); }
            set { _intuneSettings.Set("Intune.DefaultValues.PSADTv3InstallCommand", value, false); }
        }

        public string PSADTv3UninstallCommand
        {
            get { return _intuneSettings.Get<string>("Intune.DefaultValues.PSADTv3UninstallCommand", false); }
            set { _intuneSettings.Set("Intune.DefaultValues.PSADTv3UninstallCommand", value, false); }
        }

        public string PSADTv4InstallCommand
        {
            get { return _intuneSettings.Get<string>("Intune.DefaultValues.PSADTv4InstallCommand", false); }
            set { _intuneSettings.Set("Intune.DefaultValues.PSADTv4InstallCommand", value, false); }
        }

        public string PSADTv4UninstallCommand
        {
            get { return _intuneSettings.Get<string>("Intune.DefaultValues.PSADTv4UninstallCommand", false); }
            set { _intuneSettings.Set("Intune.DefaultValues.PSADTv4UninstallCommand", value, false); }
        }

        public string PackagerValue
        {
            get { return _intuneSettings.Get<string>("Intune.DefaultValues.PackagerValue", false); }
            set { _intuneSettings.Set("Intune.DefaultValues.PackagerValue", value, false); }
        }

        public string OwnerValue
        {
            get { return _intuneSettings.Get<string>("Intune.DefaultValues.OwnerValue", false); }
            set { _intuneSettings.Set("Intune.DefaultValues.OwnerValue", value, false); }
        }

        public IntuneAppGroupAssignmentsTemplateSettings[] RequiredGroups
        {
            get { return _intuneSettings.Get<IntuneAppGroupAssignmentsTemplateSettings[]>("Intune.DefaultValues.RequiredGroups", false); }
            set { _intuneSettings.Set("Intune.DefaultValues.RequiredGroups", value, false); }
        }

        public IntuneAppGroupAssignmentsTemplateSettings[] AvailableForEnrolledServicesGroups
        {
            // The stored key ends in Group, not Groups as the property name does. Renaming the key
            // would leave values already saved under it unread.
            get { return _intuneSettings.Get<IntuneAppGroupAssignmentsTemplateSettings[]>("Intune.DefaultValues.AvailableForEnrolledServicesGroup", false); }
            set { _intuneSettings.Set("Intune.DefaultValues.AvailableForEnrolledServicesGroup", value, false); }
        }

        public IntuneAppGroupAssignmentsTemplateSettings[] UninstallGroups
        {
            get { return _intuneSettings.Get<IntuneAppGroupAssignmentsTemplateSettings[]>("Intune.DefaultValues.UninstallGroups", false); }
            set { _intuneSettings.Set("Intune.DefaultValues.UninstallGroups", value, false); }
        }
    }
}
#pragma warning restore CS8600, CS8602, CS8604
