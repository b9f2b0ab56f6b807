/*
 * When a package has context menu entries and a digital signature, builds a sparse MSIX package
 * with external content. It adds that package, the context menu DLL and ContextMenu.ini from the
 * build directory to the files installed under a "Sparse Package" folder. It also adds DLL custom
 * actions that register the MSIX after install and unregister it on full removal. Both actions use
 * the same installed .msix path, so their arguments must stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SelraTix.Commons;
using SelraTix.Package;
using SelraTix.Msix.Builder;

namespace SelraTix.Msi.Builder
{
    class CreateSparsePackageOperation : IMsiBuildOperation
    {
        public void Build(BuilderContext context)
        {
            var package = context.Package;
            if (package.ContextMenu.IsEmpty() || package.DigitalSignature == null)
            {
                //not required
                return;
            }

            context.ProgressCallback.SetMessage("Building sparse MSIX package...");

            MsixBuilder builder = new();
            // Publisher must equal the certificate subject, because MSIX signing requires the
            // manifest publisher to match it. FormatVersion pads the version to four parts.
            MsixPackage sparsePackage = new()
            {
                AllowExternalContent = true,

                OutputDirectory = package.TempDirectory,
                OutputFileName = "SparsePackage.msix",
                PackageName = package.PackageName + " SP",
                PackageDisplayName = package.PackageName + " SP",
                Publisher = package.DigitalSignature.Subject,
                PublisherDisplayName = package.Publisher,
                Version = FormatVersion(package.Version),

                Platform = Platform.Neutral,
                InstallDir = package.InstallDir,
                Icon = package.Icon,
                CompressionLevel = package.CompressionLevel,
                DigitalSignature = package.DigitalSignature,

                ContextMenu = new List<ContextMenu>(package.ContextMenu),
                Capabilities = new List<MsixCapabilityName>(2) {
                    MsixCapabilityName.RunFullTrust, 
                    MsixCapabilityName.UnvirtualizedResources
                }
            };

            // Builds without progress reporting; BuildDirectory is read afterwards to locate the
            // output.
            builder.Build(sparsePackage, ProgressCallback.Empty);

            FileSystemEntry sparsePackageEntry = new()
            {
                SourcePath = Path.Combine(sparsePackage.BuildDirectory, sparsePackage.OutputFileName),
                TargetPath = Path.Combine(package.InstallDir, "Sparse Package", sparsePackage.OutputFileName)
            };
            package.FileSystemEntries.Add(sparsePackageEntry);

            // The context menu handler DLL is taken from the directory of the running executable.
            var explorerMenuPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                "SelraTix.Windows.ContextMenu.dll");
		    package.FileSystemEntries.Add(new FileSystemEntry()
			{
				SourcePath = explorerMenuPath,
				TargetPath = Path.Combine(package.InstallDir, "Sparse Package", "SelraTix.Windows.ContextMenu.dll")
			});
			
			var iniPath = Path.Combine(sparsePackage.BuildDirectory, "ContextMenu.ini");
			package.FileSystemEntries.Add(new FileSystemEntry()
			{
				SourcePath = iniPath,
				TargetPath = Path.Combine(package.InstallDir, "Sparse Package", "ContextMenu.ini")
			});

			package.CustomActions ??= new MsiCustomAction();
            package.CustomActions.Dll ??= new List<MsiCustomActionDll>();

            var customActionDllPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), 
                "Custom Actions", "MP_InstallMsixPackage.dll");

            var packagePath = sparsePackageEntry.TargetPath;
			// Trimming and then appending leaves exactly one trailing backslash; for example,
			// InstallDir "X" gives "X\Sparse Package\". Leading backslashes are trimmed as well.
			var externalPath = Path.Combine(package.InstallDir, "Sparse Package").Trim('\\') + "\\";
			// Runs at end of execution whenever REMOVE is empty. Failures do not stop the
			// installation.
			MsiCustomActionDll registerAction = new MsiCustomActionDll()
            {
                Name = "MP_InstallMsixPackage",
                FilePath = customActionDllPath,
                EntryPoint = "Install",
                Arguments = $"-Path \"{packagePath}\""
					+ $" -ExternalLocation \"{externalPath}\"",
                Sequence = MsiCustomActionSequence.EndOfExecution,
                Condition = "NOT REMOVE",
                ContinueOnError = true
            };

            package.CustomActions.Dll.Add(registerAction);

            // REMOVE~="ALL" is a case-insensitive comparison, so this runs only on full uninstall,
            // at the start of execution.
            MsiCustomActionDll removeAction = new MsiCustomActionDll()
            {
                Name = "MP_UninstallMsixPackage",
                FilePath = customActionDllPath,
                EntryPoint = "Uninstall",
                Arguments = $"-Path \"{packagePath}\"",
                Sequence = MsiCustomActionSequence.StartOfExecution,
                Condition = "REMOVE~=\"ALL\"",
                ContinueOnError = true
            };

            package.CustomActions.Dll.Add(removeAction);
        }

        string FormatVersion(string versionString)
        {
            Version version = new(versionString);
            if (version.Build < 0)
                return $"{versionString}.0.0";
            else if (version.Revision < 0)
                return $"{versionString}.0";
            else
                return version.ToString();
        }
    }
}
