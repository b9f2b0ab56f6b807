/*
 * Describes a package DLL to register on install. UnregisterOnUninstall is declared to default to
 * true; unlike the other flags in these classes, it is a nullable bool.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Defines an MSI custom action, that registers a DLL with regsvr32 executable.")]
    public class MsiCustomActionRegisterDll : PackageObject
    {
        [ValidPathInPackage, ValidFileType(".dll")]
        [PropertyMetadata("Path to a DLL that must be registered when a package is installed.")]
        public string FilePath { get; set; }

        [DefaultValue(true, false)]
        [PropertyMetadata("Indicates if DLL must be unregistered when the package is uninstalled.")]
        public bool? UnregisterOnUninstall { get; set; }
    }
}
