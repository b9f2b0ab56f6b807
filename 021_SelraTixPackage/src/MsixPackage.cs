/*
 * Describes the MSIX-only section of a package definition, built on the shared fields inherited
 * from BasePackage so any of those can be set again here. The attributes carry the behaviour:
 * metadata attributes feed generated documentation, validation attributes such as ValidVersion and
 * ValidEnumStringRange set the rules, and DefaultValue attributes give either a literal or a
 * provider type for a missing value. Nested objects (device capabilities, dependencies, PSF,
 * install dialog) are marked [Valid] and carry their own attributes.
 */
using System.Collections.Generic;
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("MSIX-specific package details. This " +
        "section defines fields that are specific to MSIX packages and " +
        "provides the ability to override common-level package details, if " +
        "necessary.")]
    public class MsixPackage : BasePackage
    {
        /// <summary>
        /// When left null, MsixPackageDisplayNameProvider supplies the default. The
        /// DefaultValueMetadata text is the documented form of that default.
        /// </summary>
        [PropertyMetadata("Package display name.")]
        [DefaultValue(typeof(MsixPackageDisplayNameProvider))]
        [DefaultValueMetadata(Description = "<code>$.packageName</code>")]
        public string? PackageDisplayName { get; set; }

        [PropertyMetadata("Publisher display name.")]
        [DefaultValue(typeof(MsixPublisherDisplayNameProvider))]
        [DefaultValueMetadata(Description = "<code>$.publisher</code>")]
        public string? PublisherDisplayName { get; set; }

        [PropertyMetadata("Package description.")]
        public string? PackageDescription { get; set; }

        /// <summary>
        /// Both version bounds must pass ValidVersion and default to four-part dotted literals.
        /// </summary>
        [PropertyMetadata("The minimum version of the device family that " +
            "your app is targeting. Used for applicability at deployment time. " +
            "If the device family version of the system is lower than " +
            "MinVersion, then the app is not considered applicable.")]
        [ValidVersion]
        [DefaultValue("10.0.16299.0")]
        public string? MinVersion { get; set; }

        [PropertyMetadata("The maximum version of the device family that " +
            "your app is targeting that you have tested it against.")]
        [ValidVersion]
        [DefaultValue("10.0.26100.0")]
        public string? MaxVersionTested { get; set; }

        /// <summary>
        /// ValidEnumStringRange limits each entry to MsixCapabilityName values. Device capabilities
        /// go in a separate list with their own object type.
        /// </summary>
        [PropertyMetadata("Capabilities required for the MSIX package. " +
            "GALBERIO will detect and add MSIX capabilities, such as " +
            "<code>localSystemServices</code>, " +
            "<code>packagedServices</code>, and " +
            "<code>allowElevation</code>, based on the package content. " +
            "However, not all capabilities can be automatically detected. " +
            "Please use this property to specify needed capabilities. " +
            "To specify device capabilities please use " +
            "<code>deviceCapabilities</code> property instead.")]
        [ValidEnumStringRange]
        public List<MsixCapabilityName>? Capabilities { get; set; }

        [PropertyMetadata("Device capabilities required by the MSIX package.")]
        [Valid]
        public List<MsixDeviceCapability>? DeviceCapabilities { get; set; }

        [PropertyMetadata("Dependencies on other MSIX packages that are " +
            "marked as framework packages.")]
        [Valid]
        public List<MsixPackageDependency>? PackageDependencies { get; set; }

        /// <summary>
        /// No validation attribute is attached, so the path is not checked here.
        /// </summary>
        [PropertyMetadata("Path to the MSIX manifest. This property is " +
            "optional, as GALBERIO will automatically generate the manifest file " +
            "based on the package contents. When provided, it will fully " +
            "override the GALBERIO-generated manifest file.")]
        public string? Manifest { get; set; }

        /// <summary>
        /// The property is non-nullable and defaults to false, so omitting it leaves external
        /// content disallowed.
        /// </summary>
        [PropertyMetadata("Allow external content. Used for building sparse " +
            "MSIX packages.")]
        [DefaultValue(false)]
        public bool AllowExternalContent { get; set; }

        /// <summary>
        /// The property shares its name with its type, Psf.
        /// </summary>
        [PropertyMetadata("Package Support Framework configuration. By " +
            "default, when this section is not provided or left empty, GALBERIO " +
            "will attempt to automatically detect and apply necessary PSF " +
            "fixups.")]
        [Valid]
        public Psf? Psf { get; set; }

        [PropertyMetadata("MSIX installation dialog customizations.")]
        [Valid]
        public MsixInstallDialog? InstallDialog { get; set; }
    }
}
