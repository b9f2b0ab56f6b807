/*
 * Carries every input for one MSIX build: package identity and display text, target architecture,
 * output path, publisher, the files and registry entries to include, the signing choice, the store
 * logo icon and an optional path to a ready-made manifest file.
 */
using System.Drawing;
using System.Collections.Generic;
using SelraTix.Msix.Package;
using BriroVex.Models;

namespace BriroVex.Msix
{
    public class MsixBuildRequest
    {
        public string PackageName { get; set; }
        public string PackageDisplayName { get; set; }
        public string PackageDescription { get; set; }
        public string Version { get; set; }
        public ST_Architecture_v2 ProcessorArchitecture { get; set; }
        /// <summary>
        /// Build writes the package to this path, and BuildManifest puts AppxManifest.xml in its
        /// directory.
        /// </summary>
        public string PackagePath { get; set; }
        public string Publisher { get; set; }
        public string PublisherDisplayName { get; set; }

        public IEnumerable<MsixFile> Files { get; set; }
        public IEnumerable<MsixRegistryItem> Registries { get; set; }

        public SigningPreference SigningPreference { get; set; }

        public Icon StoreLogo { get; set; }

        /// <summary>
        /// When this names an existing file, MsixBuilder.Build writes that file as the package
        /// manifest in place of the one it generated.
        /// </summary>
        public string Manifest { get; set; }
    }
}
