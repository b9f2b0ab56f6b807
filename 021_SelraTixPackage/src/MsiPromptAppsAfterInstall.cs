/*
 * Describes one app offered to the user for launch after a successful install: a display name, a
 * file inside the package, and optional arguments.
 */
using System.Text.Json.Serialization;
using SelraTix.Package.Metadata;
using SelraTix.Package.Serialization;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Apps that will be displayed for the user to select and launch after a successful installation.")]
    public class MsiPromptAppsAfterInstall : PackageObject
    {
        [PropertyMetadata("Display name of the application.")]
        [Required]
        public string DisplayName { get; set; }

        /// <summary>
        /// Checked as a path inside the package rather than on disk, unlike BaseMsi. It also has no
        /// PathConverter attribute.
        /// </summary>
        [PropertyMetadata("Path to a file in the package that will be launched as new process.")]
        [Required]
        [ValidPathInPackage]
        public string File { get; set; }

        [PropertyMetadata("Arguments provided when launching the app.")]
        public string Arguments { get; set; }
    }
}
