/*
 * Holds the PSF on/off switch and an optional custom config file path for MSIX builds.
 */
using System.Text.Json.Serialization;
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Serialization;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("<a href=\"https://learn.microsoft.com/en-us/windows/msix/psf/package-support-framework\">Package " +
        "Support Framework</a> configuration. Please note that if " +
        "your application (files provided in <code>$.fileSystemEntries</code> or " +
        "<code>$.msix.fileSystemEntries</code> sections) already contains a file named " +
        "<code>config.json</code>, the PSF framework will not be enabled.")]
    public class Psf : PackageObject
    {
        /// <summary>
        /// The property is nullable, so an absent value can be told apart from an explicit false.
        /// DefaultValue records false as its default.
        /// </summary>
        [DefaultValue(false)]
        [PropertyMetadata("Indicates if usage of Package Support Framework must be disabled.")]
        public bool? Disable { get; set; }

        /// <summary>
        /// Read and written through PathConverter and checked by ValidPathOnDisk, instead of being
        /// treated as a plain string.
        /// </summary>
        [PropertyMetadata("GALBERIO will attempt to automatically detect and apply necessary " +
            "application fixups; however, not all fixups can be identified automatically. " +
            "This property allows you to supply a custom PSF config file and " +
            "automatically detected fixups will be ignored.")]
        [ValidPathOnDisk]
        [JsonConverter(typeof(PathConverter))]
        public string? ConfigFile { get; set; }
    }
}
