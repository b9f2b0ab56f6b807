/*
 * Identifies one framework package this package depends on, by the Name, Publisher and MinVersion
 * taken from that package's Identity element. All three are required and validated through
 * attributes.
 */
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Dependency on another MSIX package that is marked as " +
        "a framework package.")]
    public class MsixPackageDependency : PackageObject
    {
        /// <summary>
        /// Bounded by Min(3) and Max(50), and also checked by UniqueMsixPackageDependencyName.
        /// </summary>
        [PropertyMetadata("The name as it appears in the Name attribute of " +
            "the Identity element of the dependency package.")]
        [Required]
        [Min(3)]
        [Max(50)]
        [UniqueMsixPackageDependencyName]
        public string? Name { get; set; }

        /// <summary>
        /// Parsed as an X.500 distinguished name by ValidDistinguishedName; for example "CN=Test"
        /// passes.
        /// </summary>
        [PropertyMetadata("The publisher as it appears in the Publisher " +
            "attribute of the Identity element of the dependency package.")]
        [Required]
        [Max(8192)]
        [ValidDistinguishedName]
        public string? Publisher { get; set; }

        [PropertyMetadata("The minimum version of the dependency package.")]
        [Required]
        [ValidVersion]
        public string? MinVersion { get; set; }
    }
}
