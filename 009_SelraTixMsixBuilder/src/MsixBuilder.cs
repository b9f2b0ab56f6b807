/*
 * Produces an MSIX package by running a fixed sequence of build operations over one shared
 * MsixBuildContext, each adding to the manifest or writing through a package writer that targets
 * the build directory. After the package is built and closed it is optionally signed, then copied
 * to the output directory, and the build and temp folders are removed. A failure marks the context
 * as errored, closes the package and rethrows. BuildManifest runs a subset of the operations with
 * no writer and only serializes AppxManifest.xml.
 */
using SelraTix.Package;
using SelraTix.Signature.Builder;
using SelraTix.Msix.Package;
using Microsoft.Msix.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using SelraTix.Commons;

namespace SelraTix.Msix.Builder
{
	public class MsixBuilder
	{
		/// <summary>
		/// Read by indexer, so a compression level missing here throws KeyNotFoundException before
		/// the package writer is created.
		/// </summary>
		private static readonly IDictionary<SelraTix.Package.CompressionLevel, AppxPackagingInterop.APPX_COMPRESSION_OPTION>
			CompressionLevelMapping = new Dictionary<SelraTix.Package.CompressionLevel, AppxPackagingInterop.APPX_COMPRESSION_OPTION>
			{
				[SelraTix.Package.CompressionLevel.None] = AppxPackagingInterop.APPX_COMPRESSION_OPTION.APPX_COMPRESSION_OPTION_NONE,
				[SelraTix.Package.CompressionLevel.Normal] = AppxPackagingInterop.APPX_COMPRESSION_OPTION.APPX_COMPRESSION_OPTION_NORMAL,
				[SelraTix.Package.CompressionLevel.Min] = AppxPackagingInterop.APPX_COMPRESSION_OPTION.APPX_COMPRESSION_OPTION_FAST,
				[SelraTix.Package.CompressionLevel.Max] = AppxPackagingInterop.APPX_COMPRESSION_OPTION.APPX_COMPRESSION_OPTION_MAXIMUM
			};

		private readonly IDigitalSignatureBuilder _digitalSignatureBuilder = new DigitalSignatureBuilder();
		private readonly IMsixBuildOperation _initManifestOperation = new InitManifestOperation();

		private readonly
			IMsixBuildOperation _addInstallDialogCustomizationsOperation = new AddInstallDialogCustomizationsOperation();

		private readonly IMsixBuildOperation _addShortcutsOperation = new AddShortcutsOperation();
		private readonly IMsixBuildOperation _addFilesOperation = new AddFilesOperation();
		private readonly IMsixBuildOperation _addFontsOperation = new AddFontsOperation();
		private readonly IMsixBuildOperation _addFileTypeAssociationOperation = new AddFileTypeAssociationOperation();
		private readonly IMsixBuildOperation _addServicesOperation = new AddServicesOperation();
		private readonly IMsixBuildOperation _addUrlProtocolOperation = new AddUrlProtocolOperation();
		private readonly IMsixBuildOperation _addComInterfacesOperation = new AddComInterfacesOperation();
		private readonly IMsixBuildOperation _addSurrogateServersOperation = new AddSurrogateServersOperation();
		private readonly IMsixBuildOperation _addRegistriesOperation = new AddRegistriesOperation();
		private readonly IMsixBuildOperation _addStartupOperation = new AddStartupOperation();
		private readonly IMsixBuildOperation _addEnvironmentVariablesOperation = new AddEnvironmentVariablesOperation();
		private readonly IMsixBuildOperation _addContextMenuOperation = new AddContextMenuOperation();
		private readonly IMsixBuildOperation _addCapabilitiesOperation = new AddCapabilitiesOperation();
		private readonly IMsixBuildOperation _addPackageDependenciesOperation = new AddPackageDependenciesOperation();
		private readonly IMsixBuildOperation _enablePsfOperation = new EnablePsfOperation();
		private readonly IMsixBuildOperation _buildPackageOperation = new BuildPackageOperation();
		private readonly IMsixBuildOperation _closePackageOperation = new ClosePackageOperation();

		public void Build(MsixPackage package, ProgressCallback progressCallback)
		{

			var outputDirectory = Path.GetFullPath(package.OutputDirectory);
			var buildDirectory = Path.GetFullPath(package.BuildDirectory);
			var tempDirectory = Path.GetFullPath(package.TempDirectory);

			Directory.CreateDirectory(buildDirectory);

			// This Identity holds only the raw name until InitManifestOperation, which runs first,
			// replaces it.
			var msixManifest = new SelraTix.Msix.Package.Package
			{
				Identity = new CT_Identity
				{
					Name = package.PackageName
				}
			};

			const bool generateBlockMap = true;
			// Falls back to the SHA256 name when no signature is configured, so the settings
			// always receive an algorithm name.
			var signatureAlgorithm = package.DigitalSignature?.HashAlgorithm ?? System.Security.Cryptography.HashAlgorithmName.SHA256.Name;
			var msixPackageSettings = new MsixPackageSettings(generateBlockMap, signatureAlgorithm, CompressionLevelMapping[package.CompressionLevel]);

			// MSIX package path in the output directory: ./App_1.0.0.0.msix
			var outputPath = Path.Combine(outputDirectory, package.OutputFileName);

			// MSIX package path in the build directory: ./build/App_1.0.0.0.msix
			// (to avoid compression issues with 7zip, winrar, etc when overwriting MSIX package)
			var buildPath = Path.Combine(buildDirectory, package.OutputFileName);

			var packageWriter = MsixPackageWriter.Create(buildPath, package.PackageName, msixPackageSettings);

			var context = new MsixBuildContext(package, packageWriter, msixManifest, progressCallback);

			try
			{
				// Operations run in this order over the same context; the manifest skeleton comes
				// first and the build and close steps come last.
				_initManifestOperation.Execute(context);
				_addInstallDialogCustomizationsOperation.Execute(context);
				_addFilesOperation.Execute(context);
				_addShortcutsOperation.Execute(context);
				_addFontsOperation.Execute(context);
				_addFileTypeAssociationOperation.Execute(context);
				_addServicesOperation.Execute(context);
				_addUrlProtocolOperation.Execute(context);
				_addComInterfacesOperation.Execute(context);
				_addSurrogateServersOperation.Execute(context);
				_addRegistriesOperation.Execute(context);
				_addStartupOperation.Execute(context);
				_addEnvironmentVariablesOperation.Execute(context);
				_addContextMenuOperation.Execute(context);
				_addCapabilitiesOperation.Execute(context);
				_addPackageDependenciesOperation.Execute(context);
				_enablePsfOperation.Execute(context);
				_buildPackageOperation.Execute(context);
				_closePackageOperation.Execute(context);

                // Signing happens after the package is closed and before it is copied to the
                // output directory.
                if (package.DigitalSignature != null)
				{
					progressCallback.SetMessage("Signing package...");
					_digitalSignatureBuilder.SignPackage(package, progressCallback);
				}

				// With external content allowed, the package stays in the build directory and
				// neither folder is deleted.
				if (!package.AllowExternalContent)
				{
					// Full paths are compared case-insensitively; when build and output
					// directories match, buildPath already equals outputPath, so nothing is copied
					// or deleted.
					if (!buildDirectory.Equals(outputDirectory, StringComparison.OrdinalIgnoreCase))
					{
						File.Copy(buildPath, outputPath, true);

						buildDirectory.DeleteDirectory(); // Cascade recursively to all build folder contents before delete
					}

					if (!tempDirectory.Equals(outputDirectory, StringComparison.OrdinalIgnoreCase))
					{
						package.TempDirectory.DeleteDirectory(); // Cascade recursively to all temp folder contents before delete
					}
				}
			}
			catch
			{
				// IsError is set before closing so the close operation sees the failure through
				// the context; the original exception is then rethrown with its stack.
				context.IsError = true;
				_closePackageOperation.Execute(context);
				throw;
			}
		}

		public void BuildManifest(MsixPackage request, ProgressCallback progressCallback)
		{
			progressCallback.SetMessage("Building Manifest...");

			var msixManifest = new SelraTix.Msix.Package.Package
			{
				Identity = new CT_Identity
				{
					Name = request.PackageName
				}
			};

			// A null writer makes every PackageWriter call through the context a no-op, e.g. in
			// MsixAssetHandler, while FilesInPackage is still filled; operations report to
			// ProgressCallback.Empty, so only the message above reaches the caller's callback.
			var context = new MsixBuildContext(request, null, msixManifest, ProgressCallback.Empty);

			// Compared with Build, this skips install dialog customizations, context menu,
			// capabilities, package dependencies, and the build and close steps.
			_initManifestOperation.Execute(context);
			_addFilesOperation.Execute(context);
			_addShortcutsOperation.Execute(context);
			_addFontsOperation.Execute(context);
			_addFileTypeAssociationOperation.Execute(context);
			_addServicesOperation.Execute(context);
			_addUrlProtocolOperation.Execute(context);
			_addComInterfacesOperation.Execute(context);
			_addSurrogateServersOperation.Execute(context);
			_addRegistriesOperation.Execute(context);
			_addStartupOperation.Execute(context);
			_addEnvironmentVariablesOperation.Execute(context);
			_enablePsfOperation.Execute(context);

			// The manifest is written straight into the request's output directory.
			var manifestPath = Path.Combine(request.OutputDirectory, "AppxManifest.xml");
			context.ManifestSerializer.Write(manifestPath, context.Manifest);
		}
	}
}
