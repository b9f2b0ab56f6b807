/*
 * Builds an MSI package in the build directory. The database starts from a base or predefined
 * template, gets fresh identity values, then goes through a fixed sequence of build operations.
 * Those operations share one BuilderContext, and each step acts on the database that
 * MsiDatabaseManager currently holds open. After the operations, context changes are committed,
 * registries are imported and the database is saved. Then the cabinet is built, the database is
 * closed and the package may be signed. Finally, source files are removed when they are not to be
 * kept, the build directory is moved into the output directory and the temp directory is deleted.
 * On any exception the open database is closed and the exception rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;
using SelraTix.Signature.Builder;

namespace SelraTix.Msi.Builder
{
	public class MsiBuilder
	{
		public BuildResult Build(MsiPackage package, MsiBuildSettings settings)
		{
			try
			{
				// Paths are made absolute so the later case-insensitive Equals checks compare the
				// same form of each directory.
				string outputDirectory = Path.GetFullPath(package.OutputDirectory);
				string buildDirectory = Path.GetFullPath(package.BuildDirectory);
				string tempDirectory = Path.GetFullPath(package.TempDirectory);
				string outputFile = Path.Combine(buildDirectory, package.OutputFileName);
				Directory.CreateDirectory(buildDirectory);
				// The new database starts from the package's base MSI when one is given, otherwise
				// from the predefined database file.
				if (package.BaseMsi.IsNotEmpty())
				{
					MsiDatabaseManager.NewDatabase(outputFile, package.BaseMsi);
				}
				else
				{
					MsiDatabaseManager.NewDatabase(outputFile, DbFileNameUtils.GetPredefinedDatabasePath());
				}
				MsiDatabaseManager.OpenDatabase(outputFile);
				// Product and package codes are new GUIDs on every build, so two builds of the
				// same package never share them.
				MsiDatabaseUtils.SetProperty("ProductCode", MsiDatabaseUtils.GenerateGuid());
				MsiDatabaseManager.GetDatabase().SummaryInfo.PackageCode = MsiDatabaseUtils.GenerateGuid();
				// The dictionary indexer throws KeyNotFoundException for any platform outside the
				// four mapped values.
				MsiDatabaseManager.GetDatabase().SummaryInfo.Platform = PlatformMapping[package.Platform];
				// Author and creating application are applied only when non-empty and take effect
				// when the database is saved.
				if (settings.SavedBy.IsNotEmpty())
				{
					MsiDatabaseManager.GetDatabase().LastSavedByOnSave = settings.SavedBy;
				}
				if (settings.CreatingApp.IsNotEmpty())
				{
					MsiDatabaseManager.GetDatabase().CreatingAppOnSave = settings.CreatingApp;
				}
				MsiDatabaseUtils.SetProperty("ProductName", package.PackageName);
				MsiDatabaseUtils.SetProperty("ProductVersion", package.Version);
				MsiDatabaseUtils.SetProperty("Manufacturer", package.Publisher);
				// The icon is optional; when present it is stored as an Icon table row and
				// ARPPRODUCTICON is set to that row's generated key.
				byte[] icon = package.Icon?.Icon;
				if (icon != null)
				{
					MsiDataTable iconTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Icon");
					string iconName = MsiDatabaseUtils.GenerateUniqueKey(iconTable, "Name", "ARPPRODUCTICON", ".ico");
					MsiDataRow iconTableRow = iconTable.CreateRow();
					iconTableRow["Name"].Value = iconName;
					iconTableRow["Data"].Value = icon;
					iconTable.AddRow(iconTableRow);
					MsiDatabaseUtils.SetProperty("ARPPRODUCTICON", iconName);
				}
				package.CabName = InitNextCabinetName(package.CabName);
				// Missing import options are filled in on the caller's settings object itself,
				// enabling shortcut, INI and per-user file handling.
				if (settings.FileImportSettings == null)
				{
					settings.FileImportSettings = new FileImportSettings
					{
						HandleShortcuts = true,
						HandleIniFiles = true,
						HandlePerUserFiles = true
					};
				}
				// Operations run in this fixed order on one shared context; only the file import
				// returns a result.
				BuilderContext context = new BuilderContext(package, settings);
				_createSparsePackageOperation.Build(context);
				_importSummaryInfoOperation.Build(context);
				FileImportResult fileImportResult = _importFilesOperation.Build(context);
				// The error callback is consulted only when file import reported errors.
				// ProgressCallback is used here without a null check, so callers must set it.
				if (settings.HandleFileImportErrorsCallback != null && fileImportResult.Errors.IsNotEmpty())
				{
					settings.ProgressCallback.SetMessage("Validating errors that occurred during file import...");
					if (!settings.HandleFileImportErrorsCallback(fileImportResult.Errors))
					{
						// On cancel, the work so far is committed, saved and closed, but no
						// cabinet, signature or directory cleanup follows, and the build directory
						// is left in place.
						context.CommitChanges();
						MsiDatabaseManager.GetDatabase().Save();
						MsiDatabaseManager.CloseDatabase();
						return BuildResult.Cancelled;
					}
				}
				_importUrlShortcutsOperation.Build(context);
				_importEnvironmentVariablesOperation.Build(context);
				_importFileAssociationsOperation.Build(context);
				_importContextMenuOperation.Build(context);
				_upgradePreviousVersionOperation.Build(context);
				_importMsiPropertiesOperation.Build(context);
				_importMsiCustomActionsOperation.Build(context);
				_importServicesOperation.Build(context);
				_importStartupOperation.Build(context);
				_importMsiEmbeddedUIOperation.Build(context);
				// Pending context changes are committed before registries are imported and the
				// database is saved.
				context.CommitChanges();
				settings.ProgressCallback.SetMessage("Adding registries...");
				// Registry entries that are not already RegistryImportItem instances are copied
				// into new ones carrying Key, Type, Name and Value.
				var registryImportItems = package.Registries.Select(reg => (reg as RegistryImportItem) ?? new RegistryImportItem
				{
					Key = reg.Key,
					Type = reg.Type,
					Name = reg.Name,
					Value = reg.Value
				}).ToList();
				_registryImportService.Import(registryImportItems);
				MsiDatabaseManager.GetDatabase().Save();
				BuildResult result;
				if (settings.SkipCabBuild)
				{
					result = BuildResult.Skipped;
				}
				else
				{
					// A cabinet is built only if a Media row names the cabinet chosen earlier;
					// with no such row the result is NoFilesAdded.
					MsiDataRow cabinetRecord = context.MediaTable.FindRows().Where("Cabinet", package.CabName).GetSingleResult();
					if (cabinetRecord != null)
					{
						CabBuildRequest request = new CabBuildRequest(cabinetRecord, CompressionLevelMapping[package.CompressionLevel], package.CabSizeInBytes);
						MsiDatabaseManager.GetDatabase().BuildCab(request, context.ProgressCallback);
						MsiDatabaseManager.GetDatabase().Save();
						result = BuildResult.Successful;
					}
					else
					{
						result = BuildResult.NoFilesAdded;
					}
				}
				// Source paths are read before CloseDatabase, since they come from the open
				// database.
				IList<string> allSourcePaths = MsiDatabaseManager.GetDatabase().GetAllSourcePaths();
				MsiDatabaseManager.CloseDatabase();
				// Signing happens after the database is closed, on the package itself.
				if (package.DigitalSignature != null)
				{
					context.ProgressCallback.SetMessage("Signing package...");
					_digitalSignatureBuilder.SignPackage(package, context.ProgressCallback);
				}
				// Each recorded source path except the build directory is deleted, whether it is a
				// directory or a file; paths that no longer exist are skipped.
				if (!package.CopySourcesToOutput)
				{
					foreach (string sourcePath in allSourcePaths)
					{
						if (!buildDirectory.Equals(sourcePath, StringComparison.OrdinalIgnoreCase))
						{
							if (Directory.Exists(sourcePath))
							{
								sourcePath.DeleteDirectory();
							}
							else if (File.Exists(sourcePath))
							{
								File.Delete(sourcePath);
							}
						}
					}
				}
				// Files in the output directory that are not in the build directory are removed
				// during the copy, then the build directory is deleted; nothing moves when both
				// are the same path.
				if (!buildDirectory.Equals(outputDirectory, StringComparison.OrdinalIgnoreCase))
				{
					buildDirectory.CopyDirectory(outputDirectory, deleteDestFilesIfNotExistInSource: true);
					buildDirectory.DeleteDirectory();
				}
				if (!tempDirectory.Equals(outputDirectory, StringComparison.OrdinalIgnoreCase))
				{
					tempDirectory.DeleteDirectory();
				}
				return result;
			}
			catch
			{
				// Close failures are swallowed so that the original exception is the one rethrown.
				try
				{
					MsiDatabaseManager.CloseDatabase();
				}
				catch { }
				throw;
			}
		}

		/// <summary>
		/// Operation and service instances belong to this builder and are reused by every Build
		/// call on it.
		/// </summary>
		private readonly IMsiBuildOperation _createSparsePackageOperation = new CreateSparsePackageOperation();
		private readonly IMsiBuildOperation _importSummaryInfoOperation = new ImportSummaryInfoOperation();
		private readonly IMsiBuildOperation<FileImportResult> _importFilesOperation = new ImportFilesOperation();
		private readonly IMsiBuildOperation _importUrlShortcutsOperation = new ImportUrlShortcutsOperation();
		private readonly IMsiBuildOperation _importEnvironmentVariablesOperation = new ImportEnvironmentVariablesOperation();
		private readonly IMsiBuildOperation _upgradePreviousVersionOperation = new UpgradePreviousVersionOperation();
		private readonly IMsiBuildOperation _importFileAssociationsOperation = new ImportFileAssociationsOperation();
		private readonly IMsiBuildOperation _importContextMenuOperation = new ImportContextMenuOperation();
		private readonly IMsiBuildOperation _importMsiPropertiesOperation = new ImportMsiPropertyOperation();
		private readonly IMsiBuildOperation _importMsiCustomActionsOperation = new ImportMsiCustomActionOperation();
		private readonly IMsiBuildOperation _importServicesOperation = new ImportServicesOperation();
		private readonly IMsiBuildOperation _importStartupOperation = new ImportStartupOperation();
		private readonly IMsiBuildOperation _importMsiEmbeddedUIOperation = new ImportMsiEmbeddedUIOperation();
		private readonly IDigitalSignatureBuilder _digitalSignatureBuilder = new DigitalSignatureBuilder();
		private readonly RegistryImportService _registryImportService = new RegistryImportService();
		private static readonly IReadOnlyDictionary<Package.CompressionLevel, Database.CompressionLevel> CompressionLevelMapping = new ReadOnlyDictionary<Package.CompressionLevel, Database.CompressionLevel>(new Dictionary<Package.CompressionLevel, Database.CompressionLevel>
		{
			[Package.CompressionLevel.None] = Database.CompressionLevel.None,
			[Package.CompressionLevel.Min] = Database.CompressionLevel.Min,
			[Package.CompressionLevel.Normal] = Database.CompressionLevel.Normal,
			[Package.CompressionLevel.Max] = Database.CompressionLevel.Max
		});
		private static readonly IReadOnlyDictionary<Platform, string> PlatformMapping = new ReadOnlyDictionary<Platform, string>(new Dictionary<Platform, string>
		{
			[Platform.X86] = "Intel",
			[Platform.X64] = "x64",
			[Platform.Arm] = "Arm",
			[Platform.Arm64] = "Arm64"
		});
		/// <summary>
		/// Appends the first free number to the cabinet name. For example, "data.cab" becomes
		/// "data1.cab", or "data2.cab" if a Media row already names "data1.cab", and "data" becomes
		/// "data1.cab". An empty name, or a database without a Media table, is returned unchanged.
		/// </summary>
		private string InitNextCabinetName(string cabName)
		{
			if (cabName.IsEmpty())
			{
				return cabName;
			}
			MsiDataTable mediaTable = MsiDatabaseManager.GetDatabase().FindTable("Media");
			if (mediaTable == null)
			{
				return cabName;
			}
			int cabNumber = 1;
			string ext = (Path.GetExtension(cabName).IsNotEmpty()) ? (Path.GetExtension(cabName)) : ".cab";
			string noExtCabName = Path.GetFileNameWithoutExtension(cabName);
			string newCabName = noExtCabName + cabNumber + ext;
			while (mediaTable.FindRows().Where("Cabinet", newCabName).GetResultList().IsNotEmpty())
			{
				cabNumber++;
				newCabName = noExtCabName + cabNumber + ext;
			}
			return newCabName;
		}
	}
}
