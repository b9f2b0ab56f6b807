/*
 * Describes a driver installed from an .inf file in the package. Certificate import is declared
 * off by default, and removal on uninstall is declared on.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Defines an MSI custom action, that installs a driver.")]
    public class MsiCustomActionInstallDriver : PackageObject
    {
        /// <summary>
        /// Must point into the package and end in .inf. It is not marked Required.
        /// </summary>
        [ValidPathInPackage, ValidFileType(".inf")]
        [PropertyMetadata("Path to an inf file that will be installed when a package is installed.")]
        public string FilePath { get; set; }

        [DefaultValue(false, false)]
        [PropertyMetadata("Indicates if driver's certificate will be imported to TrustedPublishers store before installation.")]
        public bool ImportCertificate { get; set; }

        /// <summary>
        /// Defaults to true, so the driver goes away on uninstall unless this is set to false.
        /// </summary>
        [DefaultValue(true, false)]
        [PropertyMetadata("Indicates if driver will be removed when the package is uninstalled.")]
        public bool RemoveOnUninstall { get; set; }
    }
}
