/*
 * Declares the MSI-specific section of the package model as a settings class derived from
 * BasePackage. Its properties hold data and attributes for metadata text, defaults, JSON
 * conversion and validation, not behaviour. Nested sections such as properties, INI files, custom
 * actions, the dialog, dependencies and the updater are references to other package object types.
 * Most of them are marked Valid, while the list of process patterns carries no validation
 * attribute.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Serialization;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("MSI-specific package details. This section defines fields that are specific to MSI packages and provides the ability to override common-level package details, if necessary.")]
    public class MsiPackage : BasePackage
    {
        /// <summary>
        /// The default "#Disk.cab" starts with #, so under the rule in the description the cabinet
        /// is embedded in the MSI. A value such as "Disk.cab" would be stored outside it, and an
        /// empty string selects a noncompressed build.
        /// </summary>
        [PropertyMetadata(Description = "Cabinet name. Determines how the CAB file will be stored and specifies the name by which the CAB file will be referenced within the MSI file. # prefix - embedded, no prefix - outside, empty - noncompressed.")]
        [DefaultValue("#Disk.cab")]
        public string CabName { get; set; }

        /// <summary>
        /// The default 314572800 bytes equals 300 × 1,048,576, which is 300 MiB. The property is a
        /// long, so sizes beyond int's 2,147,483,647 limit can still be given.
        /// </summary>
        [PropertyMetadata(Description = "Size in bytes of the built cabinet file. Value is ignored for noncompressed builds.")]
        [DefaultValue(314572800)]
        public long CabSizeInBytes { get; set; }

        /// <summary>
        /// The default is given only as metadata text, not as a literal value. The JsonConverter
        /// attribute routes this string through PathConverter whenever System.Text.Json reads or
        /// writes it.
        /// </summary>
        [PropertyMetadata(Description = "The MSI file, which is used as the base for the built package.")]
        [DefaultValueMetadata("The Default.msi file, which comes with SelraTix Dev.")]
        [ValidPathOnDisk]
        [JsonConverter(typeof(PathConverter))]
        public string BaseMsi { get; set; }

        [PropertyMetadata(Description = "The upgrade code is used to search for previous versions of the product that will be uninstalled before installation. It should be the same for different versions of the same product.")]
        [ValidUpgradeCode]
        public string UpgradeCode { get; set; }

        [PropertyMetadata(Description = "Upgrade codes for previous product versions. This section is only required if previous product versions had different upgrade codes in past.")]
        [Valid]
        public IList<SecondaryUpgradeCode> SecondaryUpgradeCodes { get; set; }

        [PropertyMetadata(Description = "MSI properties.")]
        [Valid]
        public IList<MsiProperty> Properties { get; set; }

        [PropertyMetadata(Description = "MSI INI files in the package.")]
        [Valid]
        public IList<MsiIniFile> IniFiles { get; set; }

        [PropertyMetadata(Description = "MSI custom actions in the package.")]
        [Valid]
        [UniqueMsiCustomActionName]
        public MsiCustomAction CustomActions { get; set; }

        [PropertyMetadata(Description = "MSI installation dialog customizations. If this section is not provided, installer will use the native MSI UI.")]
        [Valid]
        public MsiInstallDialog InstallDialog { get; set; }

        /// <summary>
        /// Holds plain strings with no validation attribute in this class, so nothing declared here
        /// checks each entry's regex syntax. Per the description, every entry is tested against
        /// both the process name and the executable path.
        /// </summary>
        [PropertyMetadata(Description = "The MSI engine will automatically detect whether any file installed by the package is currently in use by a running process. The purpose of this section is to provide an additional list of processes that need to be detected before installing the package. Each value provided in this section must be a properly formatted and escaped regular expression that will be tested against the process name and executable path. The detected processes will be displayed in the installer UI.")]
        public List<string> DetectRunningProcesses { get; set; }

        [PropertyMetadata(Description = "MSI package dependencies.")]
        [Valid]

        public IList<MsiPackageDependency> PackageDependencies { get; set; }

        /// <summary>
        /// Besides Valid, this property carries attributes for the updater's digital signature and
        /// its install directory, which match the two requirements in the MsiUpdater description.
        /// </summary>
        [PropertyMetadata(Description = "Configures automatic or on-demand update mechanism.")]
        [Valid]
        [ValidUpdaterDigitalSignature]
        [ValidUpdaterInstallDir]
        public MsiUpdater Updater { get; set; }

        /// <summary>
        /// JsonIgnore keeps this flag out of System.Text.Json reading and writing, and Ignore =
        /// true keeps it out of the described settings, so package JSON never sets or shows it.
        /// </summary>
        [JsonIgnore]
        [PropertyMetadata(Ignore = true)]
        public bool CopySourcesToOutput { get; set; }
    }
}
