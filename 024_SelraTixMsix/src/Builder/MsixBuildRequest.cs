/*
 * Input for a build: package identity and display data, the files and registry items to include,
 * the output path and the signing options.
 */
using System.Collections.Generic;
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Builder
{
    public class MsixBuildRequest
    {
        public string PackageName { get; set; }
        
        public string PackageDisplayName { get; set; }
        
        public string PackageDescription { get; set; }
        
        public string Version { get; set; }
        
        public ST_Architecture_v2 ProcessorArchitecture { get; set; }
        
        public string PackagePath { get; set; }
        
        public IEnumerable<MsixFile> Files { get; set; } = new List<MsixFile>();

        public string Publisher { get; set; }

        public string PublisherDisplayName { get; set; }

        public MsixSigningPreference SigningPreference { get; set; }

        public string CertificatePath { get; set; }

        public System.Security.SecureString CertificatePassword { get; set; }

        public string TimestampServer { get; set; }

        /// <summary>
        /// Optional; when it is null, an embedded default logo is used.
        /// </summary>
        public System.Drawing.Icon StoreLogo { get; set; }

        /// <summary>
        /// Path to a manifest file; if the file exists, it is written to the package instead of the
        /// generated manifest.
        /// </summary>
        public string Manifest { get; set; }

        public IEnumerable<MsixRegistryItem> Registries { get; set; } = new List<MsixRegistryItem>();
    }
}
