/*
 * Holds the WinGet settings for installing a missing dependency: a required package ID and an
 * argument string.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata(@"Package dependency installation configuration via <a href=""https://github.com/microsoft/winget-cli"">WinGet</a>.")]
    public class MsiPackageDependencyInstallWinGet : PackageObject
    {
        [PropertyMetadata(@"WinGet package ID.")]
        [Required]
        public string Id { get; set; }

        /// <summary>
        /// The default passes --exact, so Id must match a WinGet package ID exactly. It also passes
        /// --source winget, which limits the lookup to that one source.
        /// </summary>
        [DefaultValue("--accept-source-agreements --disable-interactivity --force --exact --source winget")]
        [PropertyMetadata(@"WinGet package installation arguments.")]
        public string Arguments { get; set; }
    }
}
