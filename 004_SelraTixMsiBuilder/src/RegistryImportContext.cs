/*
 * Builds the lookup state that all registry import providers share during one import run. The
 * constructor turns the flat import items into a tree of key nodes indexed by full key path. It
 * then reads the Directory, Component and File tables of the current MSI database to map resolved
 * folder paths to Directory keys and resolved file paths to File keys. Providers query nodes and
 * directory and file keys through this object, record which nodes and values they have consumed,
 * and draw new Registry table keys from one generator, so every provider in a run must be given
 * the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Config;
using System.IO;
using System.Collections.Immutable;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    public class RegistryImportContext
    {
        /// <summary>
        /// Every key path prefix seen in the imports, mapped case-insensitively to its node; the
        /// indexer yields null for a path not added yet, and InitIndexedNodes relies on that to
        /// decide when to create a node.
        /// </summary>
        private readonly IDictionary<string, RegistryImportTreeNode> _indexedNodes;
        /// <summary>
        /// Trimmed folder path to every Directory key whose resolved path equals it, because
        /// several Directory rows can resolve to the same folder.
        /// </summary>
        private readonly MultiMap<string, string> _directoryPathKeyMapping;
        /// <summary>
        /// Full resolved file path to File key; when two File rows resolve to the same path, the
        /// first one read is kept.
        /// </summary>
        private readonly IDictionary<string, string> _filePathKeyMapping;

        /// <summary>
        /// Import marks for both nodes and single values; the "node=" and "key=...;value=" prefixes
        /// keep a node mark from ever matching a value mark built from the same text.
        /// </summary>
        private readonly HashSet<string> _importedRegistries;

        private readonly RegistryImportTreeNode _rootNode;

        private readonly UniqueColumnValueGenerator _registryUCVG;
        private readonly ImmutableList<string> _pathEnvVariable = ImmutableList.Create<string>();

        public RegistryImportContext(IEnumerable<RegistryImportItem> registryImportItems)
        {
            _indexedNodes = new SafeKeyAccessDictionary<string, RegistryImportTreeNode>(StringComparer.OrdinalIgnoreCase);
            _directoryPathKeyMapping = new MultiMap<string, string>(StringComparer.OrdinalIgnoreCase);
            _filePathKeyMapping = new SafeKeyAccessDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _importedRegistries = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            _rootNode = new RegistryImportTreeNode(string.Empty);

            // Node indexing uses only the import items, and each mapping reads the database on its
            // own, so none of these three calls depends on another's result.
            InitIndexedNodes(registryImportItems);
            InitDirectoryPathKeyMapping();
            InitFilePathKeyMapping();

            var registryTable = MsiDatabaseUtils.FindOrInitPredefinedTable(Tables.Registry);
            _registryUCVG = new UniqueColumnValueGenerator(registryTable, Tables.Registry);
            _pathEnvVariable = GetPathVariableList();
        }

        public RegistryImportTreeNode RootNode
        {
            get { return _rootNode; }
        }

        public ImmutableList<string> PathEnvVariable
        {
            get { return _pathEnvVariable; }
        }

        /// <summary>
        /// Every provider draws from this one generator, which was built over the Registry table in
        /// the constructor, so keys handed out in one run come from a shared sequence based on
        /// "Reg_1".
        /// </summary>
        public string GenerateNewRegistryKey()
        {
            return _registryUCVG.GenerateUniqueFor("Reg_1");
        }

        /// <summary>
        /// An empty key returns null without touching the index; an unknown key returns what the
        /// index gives for a missing path, so callers must null-check the result.
        /// </summary>
        public RegistryImportTreeNode FindNode(string regKey)
        {
            if (regKey.IsNotEmpty())
            {
                return _indexedNodes[regKey];
            }
            return null;
        }

        /// <summary>
        /// The lookup matches the form stored by InitDirectoryPathKeyMapping: C:\App\ loses its
        /// trailing backslash before the case-insensitive lookup. When several Directory rows
        /// resolve to that folder, INSTALLDIR wins over the first match.
        /// </summary>
        public string FindDirectoryKey(string path)
        {
            if (path.IsEmpty())
            {
                return null;
            }
            var dirKeys = _directoryPathKeyMapping[path.TrimEnd('\\')];
            if (dirKeys.Contains(KnownDirectoryDefaultDirValue.INSTALLDIR))
            {
                return KnownDirectoryDefaultDirValue.INSTALLDIR;
            }
            return dirKeys.FirstOrDefault();
        }

        /// <summary>
        /// Exact, case-insensitive match on the full path; nothing is trimmed or expanded here, so
        /// callers must pass the folder\file form built by InitFilePathKeyMapping.
        /// </summary>
        public string FindFileKey(string filePath)
        {
            if (filePath.IsNotEmpty())
            {
                return _filePathKeyMapping[filePath];
            }
            return null;
        }

        public void MarkImported(RegistryImportTreeNode node)
        {
            // Marks the node only; its individual values are marked separately through the item
            // overload.
            _importedRegistries.Add("node=" + node.Key);
        }

        public bool IsImported(RegistryImportTreeNode node)
        {
            return _importedRegistries.Contains("node=" + node.Key);
        }

        public void MarkImported(RegistryImportItem item)
        {
            // A value is identified by its key path plus its name; the name passes through
            // SafeToString, so the key's default value, which has a null name, can be marked as
            // well.
            _importedRegistries.Add("key=" + item.Key + ";value=" + item.Name.SafeToString());
        }

        public bool IsImported(RegistryImportItem item)
        {
            return _importedRegistries.Contains("key=" + item.Key + ";value=" + item.Name.SafeToString());
        }

        /// <summary>
        /// Each item's key is split on backslashes and the growing prefix is walked down from the
        /// root, creating and indexing any missing node. For HKEY_LOCAL_MACHINE\SOFTWARE\App, the
        /// nodes HKEY_LOCAL_MACHINE, HKEY_LOCAL_MACHINE\SOFTWARE and
        /// HKEY_LOCAL_MACHINE\SOFTWARE\App are reused or created, and the item is attached only to
        /// the last one. Because the index ignores case, keys that differ only in case share nodes,
        /// and the first spelling seen becomes the node's Key.
        /// </summary>
        private void InitIndexedNodes(IEnumerable<RegistryImportItem> registryImportItems)
        {
            foreach (var registryImportItem in registryImportItems)
            {
                var regKeyParts = registryImportItem.Key.Split("\\".ToCharArray());
                var regPath = string.Empty;
                var currentNode = _rootNode;
                foreach (var regKeyPart in regKeyParts)
                {
                    if (regPath.IsNotEmpty())
                    {
                        regPath += "\\";
                    }
                    regPath += regKeyPart;

                    var childNode = _indexedNodes[regPath];
                    if (childNode == null)
                    {
                        childNode = new RegistryImportTreeNode(regPath);
                        currentNode.AddChildNode(childNode);
                        _indexedNodes[regPath] = childNode;
                    }
                    currentNode = childNode;
                }

                currentNode.AddItem(registryImportItem);
            }
        }

        /// <summary>
        /// Each Directory row can resolve to several folder paths, one per configured path of its
        /// predefined ancestor, and every one is stored with backslashes trimmed from both ends. A
        /// missing Directory table leaves the mapping empty.
        /// </summary>
        private void InitDirectoryPathKeyMapping()
        {
            var table = MsiDatabaseManager.GetDatabase().FindTable(Tables.Directory);
            if (table != null)
            {
                foreach (var row in table.Rows)
                {
                    foreach (var path in GetMsiDirectoryPath(row))
                    {
                        var key = path.Trim('\\');
                        _directoryPathKeyMapping.Put(key, row["Directory"].ValueAsString());
                    }
                }
            }
        }

        /// <summary>
        /// Climbs the Directory_Parent links and prepends each row's target directory name until a
        /// predefined directory is reached; each of that directory's configured paths is then
        /// combined with the accumulated relative name. A row with DefaultDir App under a row with
        /// DefaultDir Sub whose parent is predefined with path P gives P\Sub\App. If the climb ends
        /// without a predefined ancestor, only the relative name is returned, or nothing when that
        /// name is empty.
        /// </summary>
        private IEnumerable<string> GetMsiDirectoryPath(MsiDataRow directoryRow)
        {
            // Check predefined directory name
            var predefinedDirectory = PredefinedDirectoryConfig.Default.GetDirectory(directoryRow["Directory"].ValueAsString());
            if (predefinedDirectory != null)
            {
                return GetPredefinedDirectoryPaths(predefinedDirectory);
            }

            // Iterate upper and try to find predefined directory
            var parentDirectory = FindParentDirectory(directoryRow);
            var currentCombinedName = GetTargetDir(directoryRow);
            while (parentDirectory != null)
            {
                var predefinedItem = PredefinedDirectoryConfig.Default.GetDirectory(parentDirectory["Directory"].ValueAsString());
                if (predefinedItem != null)
                {
                    var paths = GetPredefinedDirectoryPaths(predefinedItem);
                    // A predefined ancestor with no usable path, such as an x64 directory on a
                    // 32-bit OS, gives the row no path at all rather than a relative one.
                    if (paths.IsEmpty())
                    {
                        return paths;
                    }
                    return GetPredefinedDirectoryPaths(predefinedItem).Select(x => Path.Combine(x, currentCombinedName)).ToList();
                }

                var parentTargetDir = GetTargetDir(parentDirectory);
                // A parent whose DefaultDir is "." contributes an empty name, and Path.Combine
                // with an empty first part leaves the accumulated name unchanged, so such rows add
                // no segment.
                currentCombinedName = Path.Combine(parentTargetDir, currentCombinedName);
                directoryRow = parentDirectory;

                parentDirectory = FindParentDirectory(directoryRow);
            }

            if (currentCombinedName.IsNotEmpty())
            {
                return currentCombinedName.ToSingletonList();
            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// A target name of "." means the row shares its parent's folder, so it is turned into an
        /// empty segment.
        /// </summary>
        private string GetTargetDir(MsiDataRow directoryRow)
        {
            var targetDir = DbFileNameUtils.GetTargetName(directoryRow["DefaultDir"].ValueAsString());
            if (targetDir == ".")
            {
                return string.Empty;
            }
            return targetDir;
        }

        /// <summary>
        /// A row whose parent key equals its own key counts as a root, and the null returned here
        /// ends the climb in GetMsiDirectoryPath.
        /// </summary>
        private MsiDataRow FindParentDirectory(MsiDataRow row)
        {
            var parentKey = row["Directory_Parent"].ValueAsString();
            if (parentKey == row["Directory"].ValueAsString())
            {
                return null;
            }

            return row.Table.FindRows().Where("Directory", parentKey).GetSingleResult();
        }

        /// <summary>
        /// On a 64-bit OS, paths flagged as x64 are preferred, and the other paths are used only
        /// when none is flagged. On a 32-bit OS, a directory marked x64 yields nothing, and the x64
        /// selection is not made.
        /// </summary>
        private IEnumerable<string> GetPredefinedDirectoryPaths(PredefinedDirectory predefinedDirectory)
        {
            if (!Environment.Is64BitOperatingSystem)
            {
                if (predefinedDirectory.IsX64)
                {
                    return Enumerable.Empty<string>();
                }
            }
            IEnumerable<PredefinedDirectoryPath> paths = null;
            if (Environment.Is64BitOperatingSystem)
            {
                paths = predefinedDirectory.Paths.Where(x => x.IsX64Path).ToList();
            }
            if (paths.IsEmpty())
            {
                paths = predefinedDirectory.Paths.Where(x => !x.IsX64Path).ToList();
            }

            return paths.Select(x => x.Path).ToList();
        }

        /// <summary>
        /// Joins File to Component and Component to Directory, then builds one full path for each
        /// resolved folder of that directory by appending the file's target name. A file under a
        /// predefined directory with two configured paths therefore gets two entries. File rows
        /// whose component or directory row cannot be found are skipped.
        /// </summary>
        private void InitFilePathKeyMapping()
        {
            var fileTable = MsiDatabaseManager.GetDatabase().FindTable(Tables.File);
            var componentTable = MsiDatabaseManager.GetDatabase().FindTable(Tables.Component);
            var directoryTable = MsiDatabaseManager.GetDatabase().FindTable(Tables.Directory);
            if (fileTable != null && componentTable != null && directoryTable != null)
            {
                foreach (var fileRow in fileTable.Rows)
                {
                    var fileName = DbFileNameUtils.GetTargetName(fileRow["FileName"].ValueAsString());
                    var componentRow = componentTable.FindRows().Where("Component", fileRow["Component_"].ValueAsString()).GetSingleResult();
                    if (componentRow != null)
                    {
                        var directoryRow = directoryTable.FindRows().Where("Directory", componentRow["Directory_"].ValueAsString()).GetSingleResult();
                        if (directoryRow != null)
                        {
                            foreach (var folderPath in GetMsiDirectoryPath(directoryRow))
                            {
                                // Trimming the folder first avoids a doubled backslash, which
                                // gives keys such as P\App\svc.exe in the form FindFileKey
                                // compares against.
                                var filePath = folderPath.Trim('\\') + "\\" + fileName;
                                if (!_filePathKeyMapping.ContainsKey(filePath))
                                {
                                    _filePathKeyMapping[filePath] = fileRow["File"].ValueAsString();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entries are lowercased, so consumers must compare in lowercase. On a 64-bit OS, a PATH
        /// of C:\Windows\system32;C:\Tools becomes c:\windows\system32, c:\windows\syswow64,
        /// c:\tools. A PATH without the System folder is returned unchanged apart from case, and an
        /// unset or empty PATH gives an empty list.
        /// </summary>
        private ImmutableList<string> GetPathVariableList()
        {
            var pathEnvVariableValue = Environment.GetEnvironmentVariable("PATH");
            if (pathEnvVariableValue.IsNotEmpty())
            {
                var pathList = pathEnvVariableValue.Split(Path.PathSeparator).Select(path => path.ToLower()).ToList();
                // Insert the 32-bit system folder right after the system folder
                var wow64FolderPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                if (wow64FolderPath.IsNotEmpty())
                {
                    var wow64PathIndex = pathList.IndexOf(wow64FolderPath.ToLower());
                    if (wow64PathIndex != -1)
                    {
                        var systemFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
                        if (systemFolderPath.IsNotEmpty())
                        {
                            pathList.Insert(wow64PathIndex + 1, systemFolderPath.ToLower());
                        }
                    }
                }
                return pathList.ToImmutableList();
            }
            return ImmutableList.Create<string>();
        }
    }
}
