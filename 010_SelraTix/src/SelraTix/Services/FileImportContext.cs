/*
 * Gathers the shared state of one file import into MSI tables: the copied FileImportSettings,
 * sixteen tables, generators for short names and unique keys, and lookup maps from file-system
 * paths to existing Directory and File rows. The constructor must prepare the tables before
 * building the maps. The maps resolve each Directory row through its parent chain to predefined
 * directory paths, and each File row through its Component to its directory. Callers record new
 * rows through the Register methods, draw sequence numbers from NextSequence, and finish with
 * CommitChanges, which closes the table views and adds new non-empty tables to the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Config;

namespace SelraTix.Services {
    internal class FileImportContext {
        /// <summary>
        /// One list of actions per kind of entry. This class only creates and exposes the lists and
        /// runs none of the actions.
        /// </summary>
        internal List<Action> AddDirectoriesQueue { get; } = new List<Action>();
        internal List<Action> AddFilesQueue { get; } = new List<Action>();
        internal List<Action> AddShortcutsQueue { get; } = new List<Action>();
        internal List<Action> AddIniFilesQueue { get; } = new List<Action>();

        internal FileImportContext(IEnumerable<PathReference> pathReferences, FileImportSettings settings) {
            CabName = settings.CabName;
            Progress = settings.ProgressCallback;
            HandleIniFiles = settings.HandleIniFiles;
            HandleShortcuts = settings.HandleShortcuts;
            HandlePerUserFiles = settings.HandlePerUserFiles;
            UpdateExistingFiles = settings.UpdateExistingFiles;
            SingleComponent = settings.SingleComponent;

            // db tables
            DirectoryTable = PrepareTableForImport(MsiTableNames.Directory);
            CreateFolderTable = PrepareTableForImport(MsiTableNames.CreateFolder);
            FileTable = PrepareTableForImport(MsiTableNames.File);
            ShortcutTable = PrepareTableForImport(MsiTableNames.Shortcut);
            ComponentTable = PrepareTableForImport(MsiTableNames.Component);
            FeatureTable = PrepareTableForImport(MsiTableNames.Feature);
            FeatureComponentTable = PrepareTableForImport(MsiTableNames.FeatureComponents);
            MediaTable = PrepareTableForImport(MsiTableNames.Media);
            PropertyTable = PrepareTableForImport(MsiTableNames.Property);
            IconTable = PrepareTableForImport(MsiTableNames.Icon);
            IniFileTable = PrepareTableForImport(MsiTableNames.IniFile);
            FontTable = PrepareTableForImport(MsiTableNames.Font);
            RegistryTable = PrepareTableForImport(MsiTableNames.Registry);
            RemoveFileTable = PrepareTableForImport(MsiTableNames.RemoveFile);
            CustomActionTable = PrepareTableForImport(MsiTableNames.CustomAction);
            InstallExecuteSequenceTable = PrepareTableForImport(MsiTableNames.InstallExecuteSequence);

            // short name generators
            DirectoryShortNameGenerator = new Shared.ShortNameGenerator(DirectoryTable, MsiColumnNames.DefaultDir);
            FileShortNameGenerator = new Shared.ShortNameGenerator(FileTable, MsiColumnNames.FileName);
            ShortcutShortNameGenerator = new Shared.ShortNameGenerator(ShortcutTable, MsiColumnNames.Name);
            IniFileShortNameGenerator = new Shared.ShortNameGenerator(IniFileTable, MsiColumnNames.FileName);

            // unique column value generators
            DirectoryUCVG = new Shared.UniqueColumnValueGenerator(DirectoryTable, MsiColumnNames.Directory, "_dir", false);
            FileUCVG = new Shared.UniqueColumnValueGenerator(FileTable, MsiColumnNames.File, null, true);
            ComponentUCVG = new Shared.UniqueColumnValueGenerator(ComponentTable, MsiColumnNames.Component, "_C", false);
            IniFileUCVG = new Shared.UniqueColumnValueGenerator(IniFileTable, MsiColumnNames.IniFile, "_INI", false);
            RegistryUCVG = new Shared.UniqueColumnValueGenerator(RegistryTable, MsiColumnNames.Registry, null, false);
            RemoveFileUCVG = new Shared.UniqueColumnValueGenerator(RemoveFileTable, MsiColumnNames.FileKey, null, false);
            IconTableUCVG = new Shared.UniqueColumnValueGenerator(IconTable, MsiColumnNames.Name, ".ico", true);

            // path to data row look up maps
            PredefinedDirectoryPathMap = new SafeKeyAccessDictionary<string, PredefinedDirectory>();
            // Multi-valued because one directory row can resolve to several paths, and several
            // rows can resolve to the same path.
            DirectoryRowPathMap = new MultiMap<string, MsiDataRow>();
            FileRowPathMap = new MultiMap<string, MsiDataRow>();

            // prepare path maps
            InitPredefinedDirectoryPathMap();
            InitDirectoryRowPathMap();
            InitFileRowPathMap();

            // final results
            FileImportResultBuilder = FileImportResult.Builder();

            Tree = new FileImportTree(pathReferences);

            // Errors found while building the tree are copied into the result at once, so they
            // appear in FileImportResult even if nothing is imported.
            Tree.Errors.ForEach(error => FileImportResultBuilder.RegisterError(error));
        }

        #region properties
        internal string CabName { get; }
        internal bool HandleIniFiles { get; }
        internal bool HandleShortcuts { get; }
        internal bool HandlePerUserFiles { get; }
        internal bool UpdateExistingFiles { get; }
        internal string SingleComponent { get; }
        internal ProgressCallback Progress { get; }
        #endregion

        #region tables
        internal MsiDataTable DirectoryTable { get; }
        internal MsiDataTable CreateFolderTable { get; }
        internal MsiDataTable FileTable { get; }
        internal MsiDataTable ShortcutTable { get; }
        internal MsiDataTable ComponentTable { get; }
        internal MsiDataTable FeatureTable { get; }
        internal MsiDataTable FeatureComponentTable { get; }
        internal MsiDataTable MediaTable { get; }
        internal MsiDataTable PropertyTable { get; }
        internal MsiDataTable IconTable { get; }
        internal MsiDataTable IniFileTable { get; }
        internal MsiDataTable FontTable { get; }
        internal MsiDataTable RegistryTable { get; }
        internal MsiDataTable RemoveFileTable { get; }
        internal MsiDataTable CustomActionTable { get; }
        internal MsiDataTable InstallExecuteSequenceTable { get; }
        #endregion

        #region generators
        internal Shared.ShortNameGenerator DirectoryShortNameGenerator { get; }
        internal Shared.ShortNameGenerator FileShortNameGenerator { get; }
        internal Shared.ShortNameGenerator ShortcutShortNameGenerator { get; }
        internal Shared.ShortNameGenerator IniFileShortNameGenerator { get; }
        internal Shared.UniqueColumnValueGenerator DirectoryUCVG { get; }
        internal Shared.UniqueColumnValueGenerator FileUCVG { get; }
        internal Shared.UniqueColumnValueGenerator ComponentUCVG { get; }
        internal Shared.UniqueColumnValueGenerator IniFileUCVG { get; }
        internal Shared.UniqueColumnValueGenerator RegistryUCVG { get; }
        internal Shared.UniqueColumnValueGenerator RemoveFileUCVG { get; }
        internal Shared.UniqueColumnValueGenerator IconTableUCVG { get; }
        #endregion

        #region tree
        internal FileImportTree Tree { get; }
        #endregion

        #region internal state
        /// <summary>
        /// Only LastSequence is advanced here, by NextSequence. StartSequence and Feature are just
        /// stored for callers.
        /// </summary>
        internal int StartSequence { get; set; }
        internal int LastSequence { get; set; }
        internal string Feature { get; set; }

        internal int TotalDirectories { get; set; }
        internal int TotalFiles { get; set; }
        internal int TotalShortcuts { get; set; }
        internal int TotalIniFiles { get; set; }
        #endregion

        /// <summary>
        /// Example: an empty name gives Uncompressed, "#data.cab" gives Internal, and "data.cab"
        /// gives External.
        /// </summary>
        internal CabBuildMethod CabBuildMethod {
            get {
                if (CabName.IsEmpty()) {
                    return CabBuildMethod.Uncompressed;
                } else if (CabName.StartsWith("#")) {
                    return CabBuildMethod.Internal;
                }

                return CabBuildMethod.External;
            }
        }

        /// <summary>
        /// Calls Build on the shared builder at every access rather than caching a result.
        /// </summary>
        internal FileImportResult FileImportResult => FileImportResultBuilder.Build();

        #region lookup maps
        private IDictionary<string, PredefinedDirectory> PredefinedDirectoryPathMap { get; }
        private MultiMap<string, MsiDataRow> DirectoryRowPathMap { get; }
        private MultiMap<string, MsiDataRow> FileRowPathMap { get; }
        private FileImportResult.FileImportResultBuilder FileImportResultBuilder { get; }
        #endregion

        #region interface
        /// <summary>
        /// Predefined paths are stored without a trailing backslash, so "C:\Windows\" and
        /// "C:\Windows" find the same entry. An empty path yields null.
        /// </summary>
        internal PredefinedDirectory GetPredefinedDirectory(string path) {
            if (!path.IsNotEmpty()) {
                return null;
            }
            return PredefinedDirectoryPathMap[path.TrimEnd('\\')];
        }

        internal ICollection<MsiDataRow> FindDirectoryRows(string path) {
            if (!path.IsNotEmpty()) {
                return new List<MsiDataRow>();
            }
            return DirectoryRowPathMap[path.TrimEnd('\\')];
        }

        /// <summary>
        /// When several rows share the path, the key comes from the first one. When none match, the
        /// null-conditional access yields null.
        /// </summary>
        internal string FindDirectoryKey(string path) {
            if (!path.IsNotEmpty()) {
                return null;
            }
            return DirectoryRowPathMap[path.TrimEnd('\\')].FirstOrDefault()?[MsiColumnNames.Directory].ValueAsString();
        }

        /// <summary>
        /// File paths are looked up exactly as given, without trimming, because the stored keys
        /// come from Path.Combine of a directory path and a file name.
        /// </summary>
        internal ICollection<MsiDataRow> FindFileRows(string path) {
            if (!path.IsNotEmpty()) {
                return new List<MsiDataRow>();
            }
            return FileRowPathMap[path];
        }

        internal string FindFileKey(string path) {
            if (!path.IsNotEmpty()) {
                return null;
            }
            return FileRowPathMap[path].FirstOrDefault()?[MsiColumnNames.File].ValueAsString();
        }

        internal string FindFileComponentKey(string path) {
            if (!path.IsNotEmpty()) {
                return null;
            }
            return FileRowPathMap[path].FirstOrDefault()?["Component_"].ValueAsString();
        }

        /// <summary>
        /// Updates the lookup map as well as the result, so later FindDirectoryRows and
        /// FindDirectoryKey calls in the same import see the new row.
        /// </summary>
        internal void RegisterAddedDirectory(string path, MsiDataRow row) {
            DirectoryRowPathMap.Put(path.TrimEnd('\\'), row);
            FileImportResultBuilder.RegisterAddedDirectory(row);
        }

        /// <summary>
        /// File lookups by this path see the new row from now on, so later files at the same path
        /// find it.
        /// </summary>
        internal void RegisterAddedFile(string path, MsiDataRow row) {
            FileRowPathMap.Put(path, row);
            FileImportResultBuilder.RegisterAddedFile(row);
        }

        /// <summary>
        /// Updated rows are already in the file map, so only the result is told.
        /// </summary>
        internal void RegisterUpdatedFile(MsiDataRow row) {
            FileImportResultBuilder.RegisterUpdatedFile(row);
        }

        internal void RegisterError(string message, string path) {
            FileImportResultBuilder.RegisterError(message, path);
        }

        /// <summary>
        /// Lists the same sixteen tables that the constructor prepared.
        /// </summary>
        internal void CommitChanges() {
            var allMsiTables = new List<MsiDataTable> {
                        DirectoryTable,
                        CreateFolderTable,
                        FileTable,
                        ShortcutTable,
                        ComponentTable,
                        FeatureTable,
                        FeatureComponentTable,
                        MediaTable,
                        PropertyTable,
                        IconTable,
                        IniFileTable,
                        FontTable,
                        RegistryTable,
                        RemoveFileTable,
                        CustomActionTable,
                        InstallExecuteSequenceTable
            };

            // close opened tables first to ensure the changes to their resp. view
            // get committed to the database
            allMsiTables.ForEach(msiTable => MsiDatabaseManager.GetDatabase().FindTable(msiTable.TableName)?.CloseView());

            // add possibly missing tables
            allMsiTables.ForEach(msiTable => {
                // A table created by PrepareTableForImport is added only if it gained rows, so an
                // unused predefined table never appears in the database.
                if (MsiDatabaseManager.GetDatabase().FindTable(msiTable.TableName) == null &&
                    msiTable.Rows.IsNotEmpty()) {
                    MsiDatabaseManager.GetDatabase().AddTable(msiTable);
                }
            });
        }

        /// <summary>
        /// Example: with LastSequence 5 this returns 6 and leaves LastSequence at 6, so consecutive
        /// calls never repeat a number.
        /// </summary>
        internal int NextSequence() {
            int nextSequence = LastSequence + 1;
            LastSequence = nextSequence;
            return nextSequence;
        }
        #endregion

        /// <summary>
        /// Existing tables are reused with their views opened for editing. Missing ones are created
        /// from the predefined definition, which CommitChanges later adds if needed.
        /// </summary>
        private MsiDataTable PrepareTableForImport(string tableName) {
            MsiDataTable msiTable = MsiDatabaseManager.GetDatabase().FindTable(tableName);

            if (msiTable != null) {
                msiTable.OpenView();
            } else {
                msiTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable(tableName);
            }

            return msiTable;
        }

        /// <summary>
        /// Chooses the paths for the current OS. An x64-only directory on a 32-bit system has no
        /// paths. On a 64-bit system the x64 paths win, with the other paths as fallback when the
        /// directory has no x64 path.
        /// </summary>
        private IList<string> GetPredefinedDirectoryPaths(PredefinedDirectory predefinedDirectory) {
            List<string> predefinedPaths = new List<string>();

            if (!Environment.Is64BitOperatingSystem && predefinedDirectory.IsX64) {
                return predefinedPaths;
            }

            if (Environment.Is64BitOperatingSystem) {
                predefinedPaths = predefinedDirectory.Paths.Where(x => x.IsX64Path).Select(x => x.Path).ToList();
            }

            if (predefinedPaths.IsEmpty()) {
                predefinedPaths = predefinedDirectory.Paths.Where(x => !x.IsX64Path).Select(x => x.Path).ToList();
            }

            return predefinedPaths;
        }

        /// <summary>
        /// Paths are keyed without a trailing backslash. If two predefined directories share a
        /// path, the one enumerated later replaces the earlier one.
        /// </summary>
        private void InitPredefinedDirectoryPathMap() {
            foreach (var predefinedDirectory in PredefinedDirectoryConfig.Default.GetDirectories()) {
                foreach (var path in GetPredefinedDirectoryPaths(predefinedDirectory)) {
                    PredefinedDirectoryPathMap[path.TrimEnd('\\')] = predefinedDirectory;
                }
            }
        }

        /// <summary>
        /// Every Directory row is stored under each path it resolves to, so a row below a
        /// predefined directory with both x86 and x64 paths is found under either path on a 64-bit
        /// system.
        /// </summary>
        private void InitDirectoryRowPathMap() {
            foreach (var row in DirectoryTable.Rows) {
                foreach (var path in GetDirectoryPath(row)) {
                    DirectoryRowPathMap.Put(path.TrimEnd('\\'), row);
                }
            }
        }

        /// <summary>
        /// A File row whose component or directory cannot be resolved is left out of the map.
        /// Otherwise it is stored once per path of its directory.
        /// </summary>
        private void InitFileRowPathMap() {
            foreach (var fileRow in FileTable.Rows) {
                var containingDir = FindDirectoryForFile(fileRow);

                if (containingDir != null) {
                    var fileName = Shared.DbFileNameUtils.GetTargetName(fileRow[MsiColumnNames.FileName].ValueAsString(), false);

                    foreach (var parentPath in GetDirectoryPath(containingDir)) {
                        var combinedPath = System.IO.Path.Combine(parentPath, fileName);
                        FileRowPathMap.Put(combinedPath, fileRow);
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the parent chain, prefixing each parent's target name, until it meets a
        /// predefined directory, then joins the collected name to each of that directory's paths.
        /// Example: "App" under "Vendor" under a predefined folder at "C:\Program Files" gives
        /// "C:\Program Files\Vendor\App". A chain that ends without a predefined directory yields
        /// only the relative combined name.
        /// </summary>
        private IList<string> GetDirectoryPath(MsiDataRow directoryRow) {
            var predefinedDirectory = PredefinedDirectoryConfig.Default.GetDirectory(directoryRow["Directory"].ValueAsString());

            if (predefinedDirectory != null) {
                return GetPredefinedDirectoryPaths(predefinedDirectory);
            }

            var parentDir = FindParentDirectory(directoryRow);
            var currentCombinedName = GetTargetDir(directoryRow);

            while (parentDir != null) {
                var parentPredefinedDirectory = PredefinedDirectoryConfig.Default.GetDirectory(parentDir["Directory"].ValueAsString());

                if (parentPredefinedDirectory != null) {
                    return GetPredefinedDirectoryPaths(parentPredefinedDirectory).Select(parentPath => System.IO.Path.Combine(parentPath, currentCombinedName)).ToList();
                }

                var parentTargetDir = GetTargetDir(parentDir);
                currentCombinedName = System.IO.Path.Combine(parentTargetDir, currentCombinedName);
                directoryRow = parentDir;
                parentDir = FindParentDirectory(directoryRow);
            }

            // ignore file with no target if accident created
            return currentCombinedName.IsNotEmpty() ? currentCombinedName.ToSingletonList() : new List<string>();
        }

        /// <summary>
        /// Resolves File, then Component, then Directory, returning null as soon as a key is empty
        /// or a lookup finds no single row.
        /// </summary>
        private MsiDataRow FindDirectoryForFile(MsiDataRow fileRow) {
            var componentKey = fileRow["Component_"].ValueAsString();

            if (!componentKey.IsNotEmpty()) {
                return null;
            }

            var componentRow = ComponentTable.FindRows().Where(MsiColumnNames.Component, componentKey).GetSingleResult();

            if (componentRow == null) {
                return null;
            }

            var dirKey = componentRow["Directory_"].ValueAsString();

            if (!dirKey.IsNotEmpty()) {
                return null;
            }

            return DirectoryTable.FindRows().Where(MsiColumnNames.Directory, dirKey).GetSingleResult();
        }

        /// <summary>
        /// Treating a self-parent as the root keeps GetDirectoryPath's walk from looping forever.
        /// </summary>
        private MsiDataRow FindParentDirectory(MsiDataRow row) {
            var parentKey = row["Directory_Parent"].ValueAsString();

            // a root may name itself as its parent
            if (parentKey == row["Directory"].ValueAsString()) {
                return null;
            }

            return row.Table.FindRows().Where(MsiColumnNames.Directory, parentKey).GetSingleResult();
        }

        /// <summary>
        /// Mapping "." to an empty string matters because Path.Combine("", "App") is just "App", so
        /// the root adds no segment to the combined path.
        /// </summary>
        private string GetTargetDir(MsiDataRow directoryRow) {
            var targetDir = Shared.DbFileNameUtils.GetTargetName(directoryRow[MsiColumnNames.DefaultDir].ValueAsString(), false);

            // exception e.g. Directory = TARGETDIR; DefaultDir = SourceDir
            return targetDir != "." ? targetDir : string.Empty;
        }
    }
}
