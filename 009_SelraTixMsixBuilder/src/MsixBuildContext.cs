/*
 * Holds the state every build operation shares: the request, manifest, package writer, progress
 * callback and path converter, plus lookup tables the operations fill or read. On construction it
 * sorts the request's file system entries into shortcuts, fonts and ordinary files, each keyed by
 * original target path and mapped to its MSIX path. All lookups are case-insensitive, and the
 * ordered dictionaries keep request order.
 */
using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Msix.Psf;
using SelraTix.Package;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelraTix.Msix.Builder
{
	internal class MsixBuildContext
	{
		/// <summary>
		/// Matching is case-insensitive, so 'Arial.TTF' counts as a font file.
		/// </summary>
		private static readonly IReadOnlyCollection<string> FontExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			".ttf",
			".ttc",
			".fon",
			".fnt",
			".otf",
			".woff",
			".woff2"
		}.AsReadOnly();

		/// <summary>
		/// Resolved on the machine running the build; only font files under this folder go into the
		/// fonts table.
		/// </summary>
		private static readonly string FontsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);

		private readonly MsixRegistryContext _registryContext;
		private readonly IDictionary<string, string> _filesInRequest;
		private readonly IDictionary<string, string> _shortcutsInRequest;
		private readonly IDictionary<string, string> _fontsInRequest;
		/// <summary>
		/// Maps an icon source key to the asset path already produced for it; MsixAssetHandler
		/// fills and reads it.
		/// </summary>
		private readonly IDictionary<string, string> _assetsByTarget;
		private readonly IDictionary<string, string> _fileSources;
		/// <summary>
		/// Package-relative paths already written, used by MsixAssetHandler to skip a second write
		/// of the same asset.
		/// </summary>
		private readonly ICollection<string> _filesInPackage;
		private readonly MsixPackage _request;
		private readonly MsixPackageWriter _packageWriter;
		private readonly SelraTix.Msix.Package.Package _msixManifest;
		private readonly ProgressCallback _progressCallback;
		private readonly MsixPathConverter _pathConverter;

		/// <summary>
		/// The only reference field that may be replaced after construction, through the PsfConfig
		/// setter.
		/// </summary>
		private PsfConfig _psfConfig;


		public MsixRegistryContext RegistryContext => _registryContext;
		public IDictionary<string, string> FilesInRequest => _filesInRequest;
		public IDictionary<string, string> ShortcutsInRequest => _shortcutsInRequest;
		public IDictionary<string, string> FontsInRequest => _fontsInRequest;
		public IDictionary<string, string> AssetsByTarget => _assetsByTarget;
		public IDictionary<string, string> FileSources => _fileSources;
		public ICollection<string> FilesInPackage => _filesInPackage;

		public MsixPackage Request => _request;
		public SelraTix.Msix.Package.Package Manifest => _msixManifest;
		public ProgressCallback ProgressCallback => _progressCallback;
		public MsixPackageWriter PackageWriter => _packageWriter;
		public MsixPathConverter PathConverter => _pathConverter;
		public MsixManifestSerializer ManifestSerializer => MsixManifestSerializer.Instance;

		public PsfConfig PsfConfig
		{
			get { return _psfConfig; }
			set { _psfConfig = value; }
		}

		internal MsixBuildContext(
			MsixPackage request,
			MsixPackageWriter packageWriter,
			SelraTix.Msix.Package.Package msixManifest,
			ProgressCallback progressCallback
		)
		{
			_request = request;
			_packageWriter = packageWriter;
			_msixManifest = msixManifest;
			_progressCallback = progressCallback;

			_psfConfig = new PsfConfig();
			_registryContext = new MsixRegistryContext(request.Registries);
			_filesInRequest = new OrderedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			_shortcutsInRequest = new OrderedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			_fontsInRequest = new OrderedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			_assetsByTarget = new OrderedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			_fileSources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			_filesInPackage = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			// The converter must exist before InitFiles runs, since InitFiles reads it through the
			// PathConverter property.
			_pathConverter = new MsixPathConverter();
			InitFiles(request);
		}

		/// <summary>
		/// MsixBuilder sets this just before closing the package after a failure.
		/// </summary>
		public bool IsError { get; set; }

		private void InitFiles(MsixPackage request)
		{
			foreach (var fileSystemEntry in request.FileSystemEntries)
			{
				var targetPath = fileSystemEntry.TargetPath;
				// Each entry's source is recorded whatever its kind; a repeated target path
				// overwrites the earlier source and mapping.
				_fileSources[targetPath] = fileSystemEntry.SourcePath;
				var msixTargetPath = PathConverter.ConvertPathToMsixPath(targetPath, false);

				// Order matters: a .lnk file is a shortcut even under the fonts folder, and a
				// font-type file outside that folder stays an ordinary file.
				if (".lnk".Equals(Path.GetExtension(targetPath), StringComparison.OrdinalIgnoreCase))
				{
					_shortcutsInRequest[targetPath] = msixTargetPath;
				}
				else if (FontExtensions.Contains(Path.GetExtension(targetPath)) && targetPath.StartsWith(FontsFolder, StringComparison.OrdinalIgnoreCase))
				{
					_fontsInRequest[targetPath] = msixTargetPath;
				}
				else
				{
					_filesInRequest[targetPath] = msixTargetPath;
				}
			}
		}
	}
}
