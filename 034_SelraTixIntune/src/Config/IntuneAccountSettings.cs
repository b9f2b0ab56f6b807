using System.Linq;

namespace SelraTix.Intune.Config
{
    /// <summary>
    /// The parameterless constructor is used for serialization; the other one copies auth values
    /// and the default app template from IntuneSettings.
    /// </summary>
    public class IntuneAccountSettings
    {
        public IntuneAccountSettings()
        {
        }

        public IntuneAccountSettings(IntuneSettings intuneSettings)
        {
            ApplicationId = intuneSettings.Auth.ClientId;
            TenantId = intuneSettings.Auth.TenantId;
            // Scopes are copied into a new array so later edits here don't change the source
            // settings.
            Scopes = intuneSettings.Auth.Scopes.ToArray();
            AppTemplate = new IntuneAppTemplateSettings(intuneSettings.DefaultAppTemplate);
        }

        /// <summary>
        /// Intune account identifier (either <seealso cref="TenantId"/> or <seealso cref="TenantName"/>)
        /// </summary>
        public string AccountIdentifier { get; set; }
        /// <summary>
        /// Tenant name as a domain part of email address of Intune administrator and for Intune configuration profiles portal
        /// </summary>
        public string TenantName { get; set; }
        /// <summary>
        /// Intune account user name
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Azure application id
        /// </summary>
        public string ApplicationId { get; set; }
        /// <summary>
        /// Azure tenant id to which user already signed in
        /// </summary>
        public string TenantId { get; set; }
        /// <summary>
        /// Azure user scopes
        /// </summary>
        public string[] Scopes { get; set; }
        /// <summary>
        /// Microsoft Intune logo in PNG format to be uploaded. Microsoft Store logo is used if null.
        /// </summary>
        public byte[] Logo { get; set; }
        /// <summary>
        /// Intune mobile app package configuration template
        /// </summary>
        public IntuneAppTemplateSettings AppTemplate { get; set; }
    }

    /// <summary>
    /// One group entry in an assignment list; Included and Excluded are separate flags, not one
    /// enum.
    /// </summary>
    public class IntuneAppGroupAssignmentsTemplateSettings
    {
        /// <summary>
        /// Whether group is included in package assignment intent
        /// </summary>
        public bool Included { get; set; }
        /// <summary>
        /// Whether group is excluded in package assignment intent
        /// </summary>
        public bool Excluded { get; set; }
        /// <summary>
        /// Group's Entra ID object id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Group's Entra ID display name
        /// </summary>
        public string Name { get; set; }
    }

    public class IntuneAppTemplateSettings : IIntunePackageTemplateSettings
    {
        public IntuneAppTemplateSettings()
        {
        }

        /// <summary>
        /// Only the references of the group arrays are copied, so this template and its source
        /// share the same group objects.
        /// </summary>
        public IntuneAppTemplateSettings(IntuneSharedPackageTemplateSettings sharedTemplate)
        {
            // PSADT v3 and v4 commands are kept apart because the two toolkit versions use
            // different scripts.
            PSADTv3InstallCommand = sharedTemplate.PSADTv3InstallCommand;
            PSADTv3UninstallCommand = sharedTemplate.PSADTv3UninstallCommand;

            PSADTv4InstallCommand = sharedTemplate.PSADTv4InstallCommand;
            PSADTv4UninstallCommand = sharedTemplate.PSADTv4UninstallCommand;

            PackagerValue = sharedTemplate.PackagerValue;
            OwnerValue = sharedTemplate.OwnerValue;

            RequiredGroups = sharedTemplate.RequiredGroups;
            AvailableForEnrolledServicesGroups = sharedTemplate.AvailableForEnrolledServicesGroups;
            UninstallGroups = sharedTemplate.UninstallGroups;
        }

        /// <summary>
        /// PSADT version 3 install command with parameters
        /// </summary>
        public string PSADTv3InstallCommand { get; set; }
        /// <summary>
        /// PSADT version 3 uninstall command with parameters
        /// </summary>
        public string PSADTv3UninstallCommand { get; set; }
        /// <summary>
        /// PSADT version 4 install command with parameters
        /// </summary>
        public string PSADTv4InstallCommand { get; set; }
        /// <summary>
        /// PSADT version 4 uninstall command with parameters
        /// </summary>
        public string PSADTv4UninstallCommand { get; set; }
        /// <summary>
        /// Intune package 'Packager' informational value.
        /// </summary>
        public string PackagerValue { get; set; }
        /// <summary>
        /// Intune package 'Owner' informational value.
        /// </summary>
        public string OwnerValue { get; set; }

        /// <summary>
        /// Entra ID groups whose members should be Required for application installation
        /// as a part of intent assignment of Intune mobile app package
        /// </summary>
        public IntuneAppGroupAssignmentsTemplateSettings[] RequiredGroups { get; set; }
        /// <summary>
        /// Entra ID groups whose members should have Application available for devices enrolling in Intune
        /// as a part of intent assignment of Intune mobile app package
        /// </summary>
        public IntuneAppGroupAssignmentsTemplateSettings[] AvailableForEnrolledServicesGroups { get; set; }
        /// <summary>
        /// Entra ID groups whose members should have Required uninstallation of application
        /// as a part of intent assignment of Intune mobile app package
        /// </summary>
        public IntuneAppGroupAssignmentsTemplateSettings[] UninstallGroups { get; set; }
    }
}
