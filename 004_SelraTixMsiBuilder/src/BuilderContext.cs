/*
 * Holds the shared state for one build pass over an installer database. On construction it opens
 * or creates each table the builder writes to, binds short-name and unique-key generators to those
 * tables, and indexes the rows already in the Directory and File tables by their resolved target
 * paths. Builder steps then look up keys by path, register the rows they add so later lookups see
 * them, and draw sequence numbers from NextSequence. ConvertToFormatted uses the path indexes to
 * turn literal paths in text into bracketed key references. CommitChanges closes every table's
 * view and adds new, non-empty tables to the database, while outcomes and errors collect in a
 * result builder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    public class BuilderContext
    {
        internal MsiPackage Package { get; }
        internal FileImportSettings FileImportSettings { get; }
        internal ProgressCallback ProgressCallback { get; }
        internal HandleFileImportErrorsCallback HandleFileImportErrorsCallback { get; }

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
        internal MsiDataTable BinaryTable { get; }
        internal MsiDataTable IniFileTable { get; }
        internal MsiDataTable FontTable { get; }
        internal MsiDataTable RegistryTable { get; }
        internal MsiDataTable RemoveFileTable { get; }
        internal MsiDataTable CustomActionTable { get; }
        internal MsiDataTable InstallExecuteSequenceTable { get; }
        internal MsiDataTable EnvironmentTable { get; }
        internal MsiDataTable UpgradeTable { get; }
        internal MsiDataTable ExtensionTable { get; }
        internal MsiDataTable ProgIdTable { get; }
        internal MsiDataTable VerbTable { get; }
        internal MsiDataTable AppSearchTable { get; }
        internal MsiDataTable RegLocatorTable { get; }
        internal MsiDataTable MsiEmbeddedUITable { get; }
        internal MsiDataTable ServiceInstallTable { get; }
        internal MsiDataTable ServiceControlTable { get; }
        internal MsiDataTable MPPackageDependenciesTable { get; }
        internal MsiDataTable MPPromptAppsAfterInstallTable { get; }

        internal ShortNameGenerator DirectoryShortNameGenerator { get; }
        internal ShortNameGenerator FileShortNameGenerator { get; }
        internal ShortNameGenerator ShortcutShortNameGenerator { get; }
        internal ShortNameGenerator IniFileShortNameGenerator { get; }

        internal UniqueColumnValueGenerator DirectoryUCVG { get; }
        internal UniqueColumnValueGenerator FileUCVG { get; }
        internal UniqueColumnValueGenerator ComponentUCVG { get; }
        internal UniqueColumnValueGenerator IniFileUCVG { get; }
        internal UniqueColumnValueGenerator RegistryUCVG { get; }
        internal UniqueColumnValueGenerator RemoveFileUCVG { get; }
        internal UniqueColumnValueGenerator EnvironmentTableUCVG { get; }
        internal UniqueColumnValueGenerator ServiceInstallTableUCVG { get; }
        internal UniqueColumnValueGenerator ServiceControlTableUCVG { get; }
        internal UniqueColumnValueGenerator CustomActionTableUCVG { get; }
        internal UniqueColumnValueGenerator UpgradeActionColumnUCVG { get; }
        internal UniqueColumnValueGenerator BinaryTableDllUCVG { get; }

        internal int StartSequence { get; set; } = 0;
        /// <summary>
        /// Holds the last sequence number handed out; NextSequence increments it before returning,
        /// so from the initial 0 the first call yields 1.
        /// </summary>
        internal int LastSequence { get; set; } = 0;
        internal string Feature { get; set; } = null;
        internal int TotalDirectories { get; set; } = 0;
        internal int TotalFiles { get; set; } = 0;
        internal int TotalShortcuts { get; set; } = 0;
        internal int TotalIniFiles { get; set; } = 0;
        internal bool IsPublicFolderModified { get; set; } = false;

        internal List<Action> AddDirectoriesQueue { get; } = new List<Action>();
        internal List<Action> AddFilesQueue { get; } = new List<Action>();
        internal List<Action> AddShortcutsQueue { get; } = new List<Action>();
        internal List<Action> AddIniFilesQueue { get; } = new List<Action>();

        /// <summary>
        /// Derived from the package's CabName on every read: an empty name gives Private, a name
        /// starting with "#" (for example "#data.cab") gives Embedded, and any other name (for
        /// example "files.cab") gives Public.
        /// </summary>
        internal CabBuildMethod CabBuildMethod
        {
            get
            {
                if (Package.CabName.IsEmpty())
                {
                    return CabBuildMethod.Private;
                }

                if (Package.CabName.StartsWith("#"))
                {
                    return CabBuildMethod.Embedded;
                }

                return CabBuildMethod.Public;
            }
        }

        /// <summary>
        /// Computed from the builder on each access, so it reflects every addition, update and
        /// error registered up to that point.
        /// </summary>
        internal FileImportResult FileImportResult => FileImportResultBuilder.Build();
        internal FileImportResult.FileImportResultBuilder FileImportResultBuilder { get; }
        /// <summary>
        /// Keys compare with OrdinalIgnoreCase, so "C:\App" and "c:\app" hit the same entry; the
        /// MultiMaps keep every row put under a path, so one path can resolve to several Directory
        /// or File rows.
        /// </summary>
        private IDictionary<string, PredefinedDirectory> PredefinedDirectoryPathMap { get; }
        private MultiMap<string, MsiDataRow> DirectoryRowPathMap { get; }
        private MultiMap<string, MsiDataRow> FileRowPathMap { get; }

        private readonly PathToKeySearchService _pathToKeySearchService;

        internal BuilderContext(MsiPackage package, MsiBuildSettings settings)
        {
            _pathToKeySearchService = new PathToKeySearchService();

            Package = package;
            FileImportSettings = settings.FileImportSettings;
            ProgressCallback = settings.ProgressCallback;
            HandleFileImportErrorsCallback = settings.HandleFileImportErrorsCallback;

            // Tables are prepared before the generators and path maps below, because those read
            // the table rows at construction time.
            DirectoryTable = PrepareTableForImport("Directory");
            CreateFolderTable = PrepareTableForImport("CreateFolder");
            FileTable = PrepareTableForImport("File");
            ShortcutTable = PrepareTableForImport("Shortcut");
            ComponentTable = PrepareTableForImport("Component");
            FeatureTable = PrepareTableForImport("Feature");
            FeatureComponentTable = PrepareTableForImport("FeatureComponents");
            MediaTable = PrepareTableForImport("Media");
            PropertyTable = PrepareTableForImport("Property");
            IconTable = PrepareTableForImport("Icon");
            BinaryTable = PrepareTableForImport("Binary");
            IniFileTable = PrepareTableForImport("IniFile");
            FontTable = PrepareTableForImport("Font");
            RegistryTable = PrepareTableForImport("Registry");
            RemoveFileTable = PrepareTableForImport("RemoveFile");
            CustomActionTable = PrepareTableForImport("CustomAction");
            InstallExecuteSequenceTable = PrepareTableForImport("InstallExecuteSequence");
            EnvironmentTable = PrepareTableForImport("Environment");
            UpgradeTable = PrepareTableForImport("Upgrade");
            ExtensionTable = PrepareTableForImport("Extension");
            ProgIdTable = PrepareTableForImport("ProgId");
            VerbTable = PrepareTableForImport("Verb");
            AppSearchTable = PrepareTableForImport("AppSearch");
            RegLocatorTable = PrepareTableForImport("RegLocator");
            MsiEmbeddedUITable = PrepareTableForImport("MsiEmbeddedUI");
            ServiceInstallTable = PrepareTableForImport("ServiceInstall");
            ServiceControlTable = PrepareTableForImport("ServiceControl");
            MPPackageDependenciesTable = PrepareTableForImport("MP_PackageDependencies");
            MPPromptAppsAfterInstallTable = PrepareTableForImport("MP_PromptAppsAfterInstall");

            // Each short-name generator is bound to the table and column that holds the names it
            // must keep distinct.
            DirectoryShortNameGenerator = new ShortNameGenerator(DirectoryTable, "DefaultDir");
            FileShortNameGenerator = new ShortNameGenerator(FileTable, "FileName");
            ShortcutShortNameGenerator = new ShortNameGenerator(ShortcutTable, "Name");
            IniFileShortNameGenerator = new ShortNameGenerator(IniFileTable, "FileName");

            // Each generator is bound to a table and the key column whose values it tracks;
            // FileUCVG is the only one built with the final flag set to true.
            DirectoryUCVG = new UniqueColumnValueGenerator(DirectoryTable, "Directory", "_dir", false);
            FileUCVG = new UniqueColumnValueGenerator(FileTable, "File", null, true);
            ComponentUCVG = new UniqueColumnValueGenerator(ComponentTable, "Component", "_C", false);
            IniFileUCVG = new UniqueColumnValueGenerator(IniFileTable, "IniFile", "_INI", false);
            RegistryUCVG = new UniqueColumnValueGenerator(RegistryTable, "Registry", null, false);
            RemoveFileUCVG = new UniqueColumnValueGenerator(RemoveFileTable, "FileKey", null, false);
            EnvironmentTableUCVG = new UniqueColumnValueGenerator(EnvironmentTable, "Environment", "_E", false);
            ServiceInstallTableUCVG = new UniqueColumnValueGenerator(ServiceInstallTable, "ServiceInstall", "_SI", false);
            ServiceControlTableUCVG = new UniqueColumnValueGenerator(ServiceControlTable, "ServiceControl", "_SC", false);
            CustomActionTableUCVG = new UniqueColumnValueGenerator(CustomActionTable, "Action", null, false);
            UpgradeActionColumnUCVG = new UniqueColumnValueGenerator(UpgradeTable, "ActionProperty", null, false);
            BinaryTableDllUCVG = new UniqueColumnValueGenerator(BinaryTable, "Name", ".dll", false);

            PredefinedDirectoryPathMap = new SafeKeyAccessDictionary<string, PredefinedDirectory>(StringComparer.OrdinalIgnoreCase);
            DirectoryRowPathMap = new MultiMap<string, MsiDataRow>(StringComparer.OrdinalIgnoreCase);
            FileRowPathMap = new MultiMap<string, MsiDataRow>(StringComparer.OrdinalIgnoreCase);

            // The path maps are filled from rows already in the database; rows added later reach
            // the maps only through RegisterAddedDirectory and RegisterAddedFile.
            InitPredefinedDirectoryPathMap();
            InitDirectoryRowPathMap();
            InitFileRowPathMap();

            FileImportResultBuilder = FileImportResult.Builder();
        }

        /// <summary>
        /// Returns null for an empty path; trailing backslashes are trimmed first so "C:\Windows\"
        /// and "C:\Windows" look up the same key.
        /// </summary>
        internal PredefinedDirectory GetPredefinedDirectory(string path)
        {
            if (!path.IsNotEmpty())
            {
                return null;
            }

            return PredefinedDirectoryPathMap[path.TrimEnd('\\')];
        }

        /// <summary>
        /// An empty path yields a new empty list without touching the map; otherwise every row
        /// registered under the trimmed path is returned.
        /// </summary>
        internal ICollection<MsiDataRow> FindDirectoryRows(string path)
        {
            if (!path.IsNotEmpty())
            {
                ICollection<MsiDataRow> list = new List<MsiDataRow>();
                return list;
            }

            return DirectoryRowPathMap[path.TrimEnd('\\')];
        }

        /// <summary>
        /// When several Directory rows resolve to the same path, INSTALLDIR wins regardless of
        /// order; otherwise the first row's key is used, and null comes back when no row matches.
        /// </summary>
        internal string FindDirectoryKey(string path)
        {
            if (path.IsEmpty())
            {
                return null;
            }

            var directoryRows = DirectoryRowPathMap[path.TrimEnd('\\')];
            var directoryKeys = directoryRows.Select(row => row["Directory"].ValueAsString()).ToList();

            if (directoryKeys.Contains("INSTALLDIR") == true)
            {
                return "INSTALLDIR";
            }

            var key = directoryKeys.FirstOrDefault();
            return key;
        }

        /// <summary>
        /// Unlike the directory lookups, the path is not trimmed, so it must equal the
        /// Path.Combine(directory, fileName) form the map was filled with, apart from letter case.
        /// </summary>
        internal ICollection<MsiDataRow> FindFileRows(string path)
        {
            if (!path.IsNotEmpty())
            {
                ICollection<MsiDataRow> list = new List<MsiDataRow>();
                return list;
            }

            return FileRowPathMap[path];
        }

        /// <summary>
        /// Returns the File key of the first row indexed under the path, or null when the path is
        /// empty or nothing matches.
        /// </summary>
        internal string FindFileKey(string path)
        {
            if (!path.IsNotEmpty())
            {
                return null;
            }

            var tableRow = FileRowPathMap[path].FirstOrDefault();
            return tableRow?["File"].ValueAsString();
        }

        /// <summary>
        /// Same lookup as FindFileKey but returns the owning Component_ value of the first matching
        /// File row.
        /// </summary>
        internal string FindFileComponentKey(string path)
        {
            if (!path.IsNotEmpty())
            {
                return null;
            }

            var tableRow = FileRowPathMap[path].FirstOrDefault();
            return tableRow?["Component_"].ValueAsString();
        }

        /// <summary>
        /// Keeps the directory index in step with rows added during the build, so later
        /// FindDirectoryKey and ConvertToFormatted calls can resolve the new path; the trailing
        /// backslash is trimmed to match the lookup form.
        /// </summary>
        internal void RegisterAddedDirectory(string path, MsiDataRow row)
        {
            DirectoryRowPathMap.Put(path.TrimEnd('\\'), row);
            FileImportResultBuilder.RegisterAddedDirectory(row);
        }

        /// <summary>
        /// The file path is stored exactly as given, without trimming, to match FindFileRows,
        /// FindFileKey and FindFileComponentKey.
        /// </summary>
        internal void RegisterAddedFile(string path, MsiDataRow row)
        {
            FileRowPathMap.Put(path, row);
            FileImportResultBuilder.RegisterAddedFile(row);
        }

        /// <summary>
        /// Only the result builder records the update; the file path index is left untouched.
        /// </summary>
        internal void RegisterUpdatedFile(MsiDataRow row)
        {
            FileImportResultBuilder.RegisterUpdatedFile(row);
        }

        internal void RegisterError(string message, string path)
        {
            FileImportResultBuilder.RegisterError(message, path);
        }

        /// <summary>
        /// Every listed table has its view closed, including tables skipped afterwards. A table is
        /// added to the database only if it is not already there and has at least one row, so an
        /// empty table created in PrepareTableForImport is never added.
        /// </summary>
        internal void CommitChanges()
        {
            var databaseTables = new List<MsiDataTable>()
            {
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
                InstallExecuteSequenceTable,
                EnvironmentTable,
                UpgradeTable,
                ExtensionTable,
                ProgIdTable,
                VerbTable,
                AppSearchTable,
                RegLocatorTable,
                BinaryTable,
                MsiEmbeddedUITable,
                ServiceInstallTable,
                ServiceControlTable,
                MPPackageDependenciesTable,
                MPPromptAppsAfterInstallTable,
            };

            foreach (var table in databaseTables)
            {
                table.CloseView();

                if (table.AddedToDatabase || table.Rows.IsEmpty())
                {
                    continue;
                }

                var database = MsiDatabaseManager.GetDatabase();
                database.AddTable(table);
            }
        }

        /// <summary>
        /// Example: with LastSequence at 41, this stores and returns 42.
        /// </summary>
        internal int NextSequence()
        {
            var sequence = LastSequence + 1;
            LastSequence = sequence;
            return sequence;
        }

        /// <summary>
        /// Walks from the row up through Directory_Parent, prefixing each ancestor's target name,
        /// until it meets a predefined directory; each of that directory's paths is then combined
        /// with the accumulated name. Example: a row with DefaultDir "App" whose parent is a
        /// predefined directory with path "C:\Program Files" resolves to ["C:\Program Files\App"].
        /// </summary>
        internal IList<string> GetDirectoryPath(MsiDataRow directoryRow)
        {
            var predefinedDir = PredefinedDirectoryConfig.Default.GetDirectory(directoryRow["Directory"].ValueAsString());
            if (predefinedDir is object)
            {
                return GetPredefinedDirectoryPaths(predefinedDir);
            }

            var parentDirRow = FindParentDirectory(directoryRow);
            var currentCombinedName = GetTargetDir(directoryRow);
            while (parentDirRow is object)
            {
                var parentDir = PredefinedDirectoryConfig.Default.GetDirectory(parentDirRow["Directory"].ValueAsString());
                if (parentDir is object)
                {
                    return GetPredefinedDirectoryPaths(parentDir)
                        .Select(parentPath => Path.Combine(parentPath, currentCombinedName))
                        .ToList();
                }

                // A "." DefaultDir yields an empty name, and Path.Combine("", x) returns x, so
                // such a directory adds no path segment.
                var parentTargetDir = GetTargetDir(parentDirRow);
                currentCombinedName = Path.Combine(parentTargetDir, currentCombinedName);
                directoryRow = parentDirRow;
                parentDirRow = FindParentDirectory(directoryRow);
            }

            // Reached when the chain ends at a row with no parent and no predefined ancestor; an
            // empty combined name (for example a lone root with DefaultDir ".") yields no paths,
            // so nothing gets indexed for it.
            if (currentCombinedName.IsNotEmpty() == false)
            {
                return new List<string>();
            }

            return currentCombinedName.ToSingletonList();
        }

        /// <summary>
        /// Path matches are searched on the raw text using the file and directory lookups, and the
        /// text is escaped before any replacement. Each match is escaped the same way before
        /// Replace so it still matches inside the escaped text, and every occurrence is replaced.
        /// </summary>
        internal string ConvertToFormatted(string text)
        {
            var results = _pathToKeySearchService.Search(text, FindFileKey, FindDirectoryKey);

            // Escape special chars
            text = EscapeBrackets(text);

            foreach (var result in results)
            {
                // Directory paths become [Key], short file paths [!Key] and other file paths
                // [#Key]; for example, if "C:\App\a.exe" maps to file key "a_exe", it becomes
                // "[#a_exe]".
                if (result.IsDirectory)
                {
                    text = text.Replace(EscapeBrackets(result.Path), $"[{result.Key}]");
                }
                else if (result.IsShortPath)
                {
                    text = text.Replace(EscapeBrackets(result.Path), $"[!{result.Key}]");
                }
                else
                {
                    text = text.Replace(EscapeBrackets(result.Path), $"[#{result.Key}]");
                }
            }

            return text;
        }

        /// <summary>
        /// An existing table has its view opened for editing; a missing one is created from its
        /// predefined schema and is added to the database only at CommitChanges.
        /// </summary>
        private MsiDataTable PrepareTableForImport(string tableName)
        {
            var table = MsiDatabaseManager.GetDatabase().FindTable(tableName);
            if (table is object)
            {
                table.OpenView();
            }
            else
            {
                table = MsiDatabaseManager.GetDatabase().CreatePredefinedTable(tableName);
            }
            return table;
        }

        /// <summary>
        /// Path choice depends on the machine running the build. On a 32-bit OS an x64-only
        /// directory yields no paths. On a 64-bit OS the x64 paths are preferred, and if there are
        /// none, the non-x64 paths are used. On a 32-bit OS only non-x64 paths apply.
        /// </summary>
        private IList<string> GetPredefinedDirectoryPaths(PredefinedDirectory predefinedDirectory)
        {
            var predefinedPaths = new List<string>();
            if (!Environment.Is64BitOperatingSystem && predefinedDirectory.IsX64)
            {
                return predefinedPaths;
            }

            if (Environment.Is64BitOperatingSystem)
            {
                predefinedPaths = predefinedDirectory.Paths.Where(x => x.IsX64Path).Select(x => x.Path).ToList();
            }

            if (predefinedPaths.IsEmpty())
            {
                predefinedPaths = predefinedDirectory.Paths.Where(x => !x.IsX64Path).Select(x => x.Path).ToList();
            }

            return predefinedPaths;
        }

        /// <summary>
        /// If two predefined directories resolve to the same trimmed path, the one enumerated later
        /// overwrites the earlier entry.
        /// </summary>
        private void InitPredefinedDirectoryPathMap()
        {
            foreach (var predefinedDirectory in PredefinedDirectoryConfig.Default.GetDirectories())
            {
                foreach (var path in GetPredefinedDirectoryPaths(predefinedDirectory))
                {
                    PredefinedDirectoryPathMap[path.TrimEnd('\\')] = predefinedDirectory;
                }
            }
        }

        /// <summary>
        /// A row is indexed once for each path it resolves to, so a directory under a predefined
        /// folder with both x64 and plain paths can appear under two keys.
        /// </summary>
        private void InitDirectoryRowPathMap()
        {
            foreach (var row in DirectoryTable.Rows)
            {
                var paths = GetDirectoryPath(row);
                foreach (var path in paths)
                {
                    DirectoryRowPathMap.Put(path.TrimEnd('\\'), row);
                }
            }
        }

        /// <summary>
        /// Files whose component or directory cannot be resolved are left out of the index. Each
        /// remaining file is indexed under every resolved path of its directory, joined with the
        /// long target form of its FileName.
        /// </summary>
        private void InitFileRowPathMap()
        {
            foreach (var fileRow in FileTable.Rows)
            {
                var directoryRow = FindDirectoryForFile(fileRow);
                if (directoryRow is null)
                {
                    continue;
                }

                var fileName = DbFileNameUtils.GetTargetName(fileRow["FileName"].ValueAsString(), useShortNames: false);
                var paths = GetDirectoryPath(directoryRow);
                foreach (var path in paths)
                {
                    var fullPath = Path.Combine(path, fileName);
                    FileRowPathMap.Put(fullPath, fileRow);
                }
            }
        }

        /// <summary>
        /// Follows File.Component_ to the Component row, then Component.Directory_ to the Directory
        /// row, returning null as soon as a key is empty or a row is missing.
        /// </summary>
        private MsiDataRow FindDirectoryForFile(MsiDataRow fileRow)
        {
            var componentKey = fileRow["Component_"].ValueAsString();
            if (!componentKey.IsNotEmpty())
            {
                return null;
            }

            var componentRow = ComponentTable.FindRows().Where("Component", componentKey).GetSingleResult();
            if (componentRow is null)
            {
                return null;
            }

            var directoryKey = componentRow["Directory_"].ValueAsString();
            if (!directoryKey.IsNotEmpty())
            {
                return null;
            }

            var directoryRow = DirectoryTable.FindRows().Where("Directory", directoryKey).GetSingleResult();
            return directoryRow;
        }

        /// <summary>
        /// A row whose Directory_Parent equals its own key is treated as a root and has no parent;
        /// otherwise the parent is looked up by key in the row's own table.
        /// </summary>
        private MsiDataRow FindParentDirectory(MsiDataRow row)
        {
            var parentKey = row["Directory_Parent"].ValueAsString();
            if (parentKey == row["Directory"].ValueAsString())
            {
                return null;
            }

            return row.Table
                .FindRows()
                .Where("Directory", parentKey)
                .GetSingleResult();
        }

        /// <summary>
        /// In DefaultDir, "." means the directory is its parent's location, so it maps to an empty
        /// segment instead of a literal ".".
        /// </summary>
        private string GetTargetDir(MsiDataRow directoryRow)
        {
            var targetName = DbFileNameUtils.GetTargetName(directoryRow["DefaultDir"].ValueAsString(), useShortNames: false);
            if (targetName == ".")
            {
                return string.Empty;
            }

            return targetName;
        }

        /// <summary>
        /// Each '[' becomes "[\[]" and each ']' becomes "[\]]", the formatted-text escapes for
        /// literal brackets; for example "a[1]" becomes "a[\[]1[\]]". A null or empty input yields
        /// an empty string.
        /// </summary>
        private string EscapeBrackets(string text)
        {
            var result = string.Empty;

            if (text.IsNotEmpty())
            {
                foreach (var character in text)
                {
                    if (character == '[')
                    {
                        result += "[\\[]";
                    }
                    else if (character == ']')
                    {
                        result += "[\\]]";
                    }
                    else
                    {
                        result += character;
                    }
                }
            }

            return result;
        }
    }
}
