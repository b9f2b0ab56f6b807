/*
 * Holds text, links, accent color and launch choices that customize the install, repair and
 * uninstall dialogs. Only the list of apps to launch is marked Valid. The other properties are
 * free strings with no validation attributes.
 */
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;
using System.Collections.Generic;

namespace SelraTix.Package
{
    [ObjectMetadata("Install/repair/uninstall dialog customizations.")]
    public class MsiInstallDialog : PackageObject
    {
        [PropertyMetadata(Description = "Package description. Will be displayed in the main page of the install dialog.")]
        public string PackageDescription { get; set; }

        [PropertyMetadata(Description = "Publisher url, for example, http url to company's website. Will be displayed in the main page of the install dialog.")]
        public string PublisherUrl { get; set; }

        [PropertyMetadata(Description = "Release notes url. Will be displayed in the main page of the install dialog.")]
        public string ReleaseNotesUrl { get; set; }

        [PropertyMetadata(Description = "EULA url. Will be displayed in the main page of the install dialog.")]
        public string EulaUrl { get; set; }

        /// <summary>
        /// Expects a hex RGB string such as "#B2DB9F". No attribute here checks the format.
        /// </summary>
        [PropertyMetadata(Description = "Primary accent color code as Hex RGB, for example, #B2DB9F.")]
        public string PrimaryAccent { get; set; }

        /// <summary>
        /// Marked Valid, so each app entry is validated in turn. It is typed as a concrete List,
        /// not IList.
        /// </summary>
        [Valid]
        [PropertyMetadata(Description = "Apps that will be displayed for the user to select and launch after a successful installation.")]
        public List<MsiPromptAppsAfterInstall> PromptAppsAfterInstall { get; set; }
    }
}
