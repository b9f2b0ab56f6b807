/*
 * Pairs an upgrade code with a product version, to recognise older releases that used a different
 * upgrade code.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Upgrade codes for previous product versions. This section " +
        "is only required if previous product versions had different upgrade codes in past.")]
    public class SecondaryUpgradeCode : PackageObject
    {
        /// <summary>
        /// ValidUpgradeCode checks the format and UniqueUpgradeCode checks for repeats.
        /// </summary>
        [PropertyMetadata("Upgrade code for previous product version.")]
        [ValidUpgradeCode]
        [UniqueUpgradeCode]
        public string? UpgradeCode { get; set; }

        /// <summary>
        /// When empty, UpgradeCodeVersionProvider fills the version.
        /// </summary>
        [PropertyMetadata("Previous product version.")]
        [ValidUpgradeVersion]
        [DefaultValue(typeof(UpgradeCodeVersionProvider))]
        [DefaultValueMetadata("Current package version taken " +
            "from <code>$.version</code> property.")]
        public string? Version { get; set; }
    }
}
