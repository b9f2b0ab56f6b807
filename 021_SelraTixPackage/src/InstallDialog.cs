/*
 * Holds optional string settings for the install, repair and uninstall dialog, each described
 * through metadata attributes. The three URLs, the description and the accent color are shown or
 * applied as given. Only the custom embedded UI resource carries a file-path check and a default
 * supplied by a provider type.
 */
using System.ComponentModel.DataAnnotations;
using SelraTix.Package.Defaults;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Install/repair/uninstall dialog customizations.")]
    public class InstallDialog
    {
        [PropertyMetadata(Description = "Package description. Will be displayed in the main page of the install dialog.")]
        public string PackageDescription { get; set; }

        [PropertyMetadata(Description = "Publisher url, for example, http url to companies website. Will be displayed in the main page of the install dialog.")]
        public string PublisherUrl { get; set; }

        [PropertyMetadata(Description = "Release notes url. Will be displayed in the main page of the install dialog.")]
        public string ReleaseNotesUrl { get; set; }

        [PropertyMetadata(Description = "EULA url. Will be displayed in the main page of the install dialog.")]
        public string EulaUrl { get; set; }

        /// <summary>
        /// Nothing in this class checks the hex format; the string is stored exactly as assigned.
        /// </summary>
        [PropertyMetadata(Description = "Primary accent color code as Hex RGB, for example, #B2DB9F.")]
        public string PrimaryAccent { get; set; }

        /// <summary>
        /// This is the only property in the class with validation or a default. The other
        /// properties stay null unless they are set.
        /// </summary>
        [ValidFilePath]
        [DefaultValue(typeof(EmbeddedUIDllValueProvider), false)]
        [PropertyMetadata(Description = "File path to a custom implementation of the EmbeddedUI.dll.")]
        public string EmbeddedUIResource { get; set; }
    }
}
