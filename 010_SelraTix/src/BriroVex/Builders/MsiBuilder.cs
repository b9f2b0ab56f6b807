/*
 * Turns a set of snapshot differences into an installer database. Build opens the database at the
 * requested path through the static MsiDatabaseManager, writes new product, upgrade and package
 * codes and the platform, imports files and then registry items, writes the product name, version,
 * manufacturer and an optional icon, and saves. It then stops when NoCabBuild is set, lets the
 * caller cancel after seeing the file import errors, or builds the cabinet for the Media row named
 * by InitNextCabinetName. The database must be open before any other database call, and every path
 * after opening closes it; on an exception the error is logged, the database is closed if possible
 * and the exception is rethrown.
 */
using SelraTix;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BriroVex.Builders {
    /// <summary>
    /// Input to MsiBuilder.Build. CompressionLevel and CabSizeInBytes are used only when a cabinet
    /// is built, and CabName feeds InitNextCabinetName.
    /// </summary>
    public class BuildRequest {
        public ICollection<PathReference> Files { get; set; }
        public ICollection<RegistryImportItem> Registries { get; set; }

        public string DatabasePath { get; set; }
        public string CabName { get; set; }
        public CompressionLevel CompressionLevel { get; set; }
        public long CabSizeInBytes { get; set; }

        public string Platform { get; set; }


        public bool NoCabBuild { get; set; }

        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string Vendor { get; set; }

        public byte[] ProductIcon { get; set; }
    }

    public enum BuildResult {
        Successful,
        /// <summary>
        /// Returned when NoCabBuild is set, after the database has been saved.
        /// </summary>
        Skipped,
        /// <summary>
        /// Returned when the error callback rejects the file import errors; the imported tables are
        /// already saved by then.
        /// </summary>
        Cancelled,
        /// <summary>
        /// Returned when no Media row names the chosen cabinet, so no cabinet is built.
        /// </summary>
        NoFilesAdded
    }

    public class MsiBuilder {

        public BuildResult Build(BuildRequest buildRequest, Func<IReadOnlyCollection<FileImportError>, bool> handleErrorsCallback, ProgressCallback progressCallback) {

            progressCallback.SetMessage("Preparing...");

            progressCallback.SetMessage("Finding registry differences...");

            // This check runs before the database is opened, so the exception needs no cleanup.
            if (buildRequest.Files.IsEmpty() && buildRequest.Registries.IsEmpty()) {
                throw new AppRuntimeException("No file system or registry differences were found between both snapshots");
            }
            
            try {
                MsiDatabaseManager.OpenDatabase(buildRequest.DatabasePath);
                // New codes are generated on every call, so two builds of the same snapshots get
                // different identities.
                MsiDatabaseUtils.SetProperty("ProductCode", MsiDatabaseUtils.GenerateGuid());
                MsiDatabaseUtils.SetProperty("UpgradeCode", MsiDatabaseUtils.GenerateGuid());
                MsiDatabaseManager.GetDatabase().SummaryInfo.PackageCode = MsiDatabaseUtils.GenerateGuid();
                MsiDatabaseManager.GetDatabase().SummaryInfo.Platform = buildRequest.Platform;

                // The name is chosen before the file import because the import settings carry it,
                // and the Media lookup further down must use the same name.
                var cabName = InitNextCabinetName(buildRequest.CabName);

                progressCallback.SetMessage("Importing file system changes...");
                var fileImportResult = DependencyManager.Find<IFileImportService>().Import(
                    buildRequest.Files, CreateFileImportSettings(cabName, progressCallback)
                );

                progressCallback.SetMessage("Importing registry changes...");
                DependencyManager.Find<RegistryImportService>().Import(buildRequest.Registries);

                MsiDatabaseUtils.SetProperty("ProductName", buildRequest.ProductName);
                MsiDatabaseUtils.SetProperty("ProductVersion", buildRequest.ProductVersion);
                MsiDatabaseUtils.SetProperty("Manufacturer", buildRequest.Vendor);

                var icon = buildRequest.ProductIcon;

                if (icon != null) {
                    var iconTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Icon");

                    // The generated key is also written to ARPPRODUCTICON, so that property names
                    // the row holding the icon bytes.
                    var iconName = MsiDatabaseUtils.GenerateUniqueKey(iconTable, "Name", "ARPPRODUCTICON", ".ico");

                    var row = iconTable.CreateRow();

                    row["Name"].Value = iconName;
                    row["Data"].Value = icon;

                    iconTable.AddRow(row);

                    MsiDatabaseUtils.SetProperty("ARPPRODUCTICON", iconName);
                }

                // Saving here keeps all imported tables even when the method returns Skipped or
                // Cancelled below.
                MsiDatabaseManager.GetDatabase().Save();

                if (buildRequest.NoCabBuild) {
                    MsiDatabaseManager.CloseDatabase();

                    return BuildResult.Skipped;
                }

                progressCallback.SetMessage("Validating errors that occured during file import...");

                // The callback gets the import errors even when the list is empty; returning false
                // cancels the build.
                if (!handleErrorsCallback(fileImportResult.Errors)) {
                    MsiDatabaseManager.CloseDatabase();

                    return BuildResult.Cancelled;
                }

                progressCallback.SetMessage("Preparing to build...");

                // A Media row carrying the chosen cabinet name is what tells the builder there are
                // files to pack.
                var mediaRow = MsiDatabaseUtils.FindOrInitPredefinedTable("Media").FindRows().Where("Cabinet", cabName).GetSingleResult();

                if (mediaRow != null) {

                    MsiDatabaseManager.GetDatabase().BuildCab(new CabBuildRequest(mediaRow, buildRequest.CompressionLevel, buildRequest.CabSizeInBytes), progressCallback);
                    // The database is saved again after the cabinet build so that any changes the
                    // build made are stored before closing.
                    MsiDatabaseManager.GetDatabase().Save();
                    MsiDatabaseManager.CloseDatabase();
                    return BuildResult.Successful;
                }

                MsiDatabaseManager.CloseDatabase();
                
                return BuildResult.NoFilesAdded;
            } catch(Exception e) {
                Logger.Error("Failed to build msi due to: ", e);

                // Closing has its own catch so that a failure there cannot replace the original
                // exception, which throw; then rethrows with its stack intact.
                try {
                    MsiDatabaseManager.CloseDatabase();
                } catch { }

                throw;
            }
        }

        private static FileImportSettings CreateFileImportSettings(string cabName, ProgressCallback progress) {
            return FileImportSettings.Create(cabName)
                .EnableHandleShortcuts()
                .EnableHandleIniFiles()
                .EnableHandlePerUserFiles()
                .SetProgressCallback(progress);
        }

        /// <summary>
        /// Picks the first unused numbered cabinet name. For "data.cab" with Media rows already
        /// naming data1.cab and data2.cab, the result is data3.cab, and "data" without an extension
        /// yields data1.cab. An empty input comes back unchanged, and when the database has no
        /// Media table the result is an empty string.
        /// </summary>
        private static string InitNextCabinetName(string cabName) {
            if (cabName.IsEmpty()) {
                return cabName;
            }

            string newCabName = String.Empty;

            var mediaTable = MsiDatabaseManager.GetDatabase().FindTable("Media");
            if (mediaTable != null) {

                int cabNumber = 1;

                var extension = System.IO.Path.GetExtension(cabName).IsNotEmpty() ? System.IO.Path.GetExtension(cabName) : ".cab";
                var nameWithoutExtension = Path.GetFileNameWithoutExtension(cabName);

                newCabName = nameWithoutExtension + cabNumber + extension;

                while (mediaTable.FindRows().Where("Cabinet", newCabName).GetResultList().IsNotEmpty()) {
                    cabNumber++;
                    newCabName = nameWithoutExtension + cabNumber + extension;
                }
            }

            return newCabName;
        }
    }
}
