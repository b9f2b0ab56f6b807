/*
 * Wraps the install options for a missing dependency. The only route declared is the WinGet
 * section, held as a nested object marked Valid, which carries its own Required package ID and
 * default argument string.
 */
using System.Text.Json.Serialization;
using SelraTix.Package.Metadata;
using SelraTix.Package.Serialization;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata(@"This section defines how to install missing dependencies. If left empty, the main package will fail installation when a missing dependency is detected. When provided, dependencies will only get installed when launching the installer in Full (/qf) or Reduced (/qr) UI modes. In Basic (/qb) or Silent (/qn) install modes, dependencies will be checked but not installed.")]
    public class MsiPackageDependencyInstall : PackageObject
    {
        [PropertyMetadata(@"Package dependency installation configuration via <a href=""https://github.com/microsoft/winget-cli"">WinGet</a>.")]
        [Valid]
        public MsiPackageDependencyInstallWinGet WinGet { get; set; }
    }
}
