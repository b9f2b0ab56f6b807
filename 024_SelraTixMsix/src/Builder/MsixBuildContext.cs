/*
 * Holds the state that every build operation shares: the request, the package writer (null in a
 * manifest-only build), the manifest being built, and the maps the operations fill and read. The
 * constructor sorts the request's files into shortcut, font and plain-file maps, each keyed by
 * path in package and mapped to its MSIX path. FilesInPackage then records what the operations
 * have actually added, so later steps can check for existing paths. All lookup collections compare
 * keys ignoring case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Msix.Psf;

namespace SelraTix.Msix.Builder
{
    internal class MsixBuildContext
    {
        internal MsixBuildContext(MsixBuildRequest request, MsixPackageWriter packageWriter, Package.Package msixManifest)
        {
            _request = request;
            _packageWriter = packageWriter;
            _msixManifest = msixManifest;
            _registryContext = new MsixRegistryContext(request.Registries);
            // Runs last in the constructor and relies on _pathConverter, which its field
            // initializer creates before the constructor body runs.
            InitFiles(request);
        }

        public MsixRegistryContext RegistryContext => _registryContext;

        public IDictionary<string, string> FilesInRequest => _filesInRequest;

        public IDictionary<string, string> ShortcutsInRequest => _shortcutsInRequest;

        public IDictionary<string, string> FontsInRequest => _fontsInRequest;

        public IDictionary<string, string> AssetsByTarget => _assetsByTarget;

        public IDictionary<string, string> FileSources => _fileSources;

        public ICollection<string> FilesInPackage => _filesInPackage;

        public IDictionary<string, PsfConfig> PsfConfigs => _psfConfig;

        public MsixBuildRequest Request => _request;

        public MsixPackageWriter PackageWriter => _packageWriter;

        public Package.Package Manifest => _msixManifest;

        public MsixPathConverter PathConverter => _pathConverter;

        public MsixManifestSerializer ManifestSerializer => MsixManifestSerializer.Instance;

        private void InitFiles(MsixBuildRequest request)
        {
            foreach (var file in request.Files)
            {
                var fileName = file.PathInPackage;
                // A repeated PathInPackage overwrites the earlier entry in FileSources and in its
                // category map.
                _fileSources[fileName] = file.PathOnDisk;
                var fileNameInMsix = PathConverter.ConvertPathToMsixPath(fileName, false);
                // Example: a .lnk file goes to shortcuts wherever it is; a .ttf file goes to fonts
                // only when its path starts with the system Fonts folder, and otherwise it is a
                // plain file.
                if (".lnk".Equals(Path.GetExtension(fileName), StringComparison.OrdinalIgnoreCase))
                    _shortcutsInRequest[fileName] = fileNameInMsix;
                else if (FontExtensions.Contains(Path.GetExtension(fileName)) && fileName.StartsWith(FontsFolder, StringComparison.OrdinalIgnoreCase))
                    _fontsInRequest[fileName] = fileNameInMsix;
                else
                    _filesInRequest[fileName] = fileNameInMsix;
            }
        }

        private static readonly IReadOnlyCollection<string> FontExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {".ttf", ".ttc", ".fon", ".fnt", ".otf", ".woff", ".woff2"}.AsReadOnly();

        private static readonly string FontsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);

        private readonly MsixRegistryContext _registryContext;

        private readonly IDictionary<string, string> _filesInRequest = new OrderedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private readonly IDictionary<string, string> _shortcutsInRequest = new OrderedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private readonly IDictionary<string, string> _fontsInRequest = new OrderedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Icon cache filled by MsixAssetHandler: the key is the icon path plus the index, and the
        /// value is the asset's path in the package.
        /// </summary>
        private readonly IDictionary<string, string> _assetsByTarget = new OrderedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private readonly IDictionary<string, string> _fileSources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Package-relative paths added so far; steps check it to skip duplicates, such as an
        /// existing PSF config JSON.
        /// </summary>
        private readonly ICollection<string> _filesInPackage = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Keyed by app folder path; EnablePsfOperation puts that folder's launchers and config
        /// JSON there.
        /// </summary>
        private readonly IDictionary<string, PsfConfig> _psfConfig = new Dictionary<string, PsfConfig>(StringComparer.OrdinalIgnoreCase);

        private readonly MsixBuildRequest _request;

        private readonly MsixPackageWriter _packageWriter;

        private readonly Package.Package _msixManifest;

        private readonly MsixPathConverter _pathConverter = new MsixPathConverter();
    }
}
