/*
 * Turns a flat list of registry values into a key tree and lets a fixed list of import providers
 * write them into the package database. RegistryImportService.Import builds one
 * RegistryImportContext and runs every provider in list order over it. Because the context is
 * shared, imported marks and keys generated by earlier providers are visible to later ones;
 * afterwards it adjusts component attributes. When built, the context indexes tree nodes by
 * lowercased key. It also maps lowercased disk paths to Directory and File table keys by resolving
 * each directory row through its parents to predefined folders.
 */
using System.Collections.Generic;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Shared;
using Microsoft.Win32;
using System;
using System.Linq;

namespace SelraTix.Services {
    public class RegistryImportContext {

        /// <summary>
        /// All three maps use the default comparer, so keys are lowercased before every read and
        /// write to make lookups case-insensitive.
        /// </summary>
        private readonly IDictionary<string, RegistryImportTreeNode> indexedNodes = new SafeKeyAccessDictionary<string, RegistryImportTreeNode>();
        private readonly IDictionary<string, string> directoryPathKeyMapping = new SafeKeyAccessDictionary<string, string>();
        private readonly IDictionary<string, string> filePathKeyMapping = new SafeKeyAccessDictionary<string, string>();
        /// <summary>
        /// Holds both node marks ("node=" plus key) and value marks ("key=...;value=..."); the
        /// prefixes keep the two kinds from colliding in one set.
        /// </summary>
        private readonly HashSet<string> importedRegistries = new HashSet<string>();
        private readonly RegistryImportTreeNode rootNode = new RegistryImportTreeNode(string.Empty);
        private readonly UniqueColumnValueGenerator RegistryUCVG;

        /// <summary>
        /// The path maps read the database at construction, so directories or files added later are
        /// not found by FindDirectoryKey or FindFileKey.
        /// </summary>
        public RegistryImportContext(IEnumerable<RegistryImportItem> registryImportItems) {
            InitIndexedNodes(registryImportItems);
            InitDirectoryPathKeyMapping();
            InitFilePathKeyMapping();
            var registryTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Registry");
            RegistryUCVG = new UniqueColumnValueGenerator(registryTable, "Registry", null, false);
        }

        public string GenerateNewRegistryKey() {
            return RegistryUCVG.GenerateUniqueFor("Reg_1");
        }


        public RegistryImportTreeNode FindNode(string regKey) {
            return regKey.IsNotEmpty() ? indexedNodes[regKey.ToLower()] : null;
        }

        /// <summary>
        /// Backslashes are trimmed at both ends to match how InitDirectoryPathKeyMapping stores
        /// paths, e.g. "C:\App\" and "c:\app" find the same key.
        /// </summary>
        public string FindDirectoryKey(string path) {
            return path.IsNotEmpty() ? directoryPathKeyMapping[path.Trim('\\').ToLower()] : null;
        }

        public string FindFileKey(string filePath) {
            return filePath.IsNotEmpty() ? filePathKeyMapping[filePath.ToLower()] : null;
        }

        public void MarkImported(RegistryImportTreeNode node) {
            // Marks use the lowercased key, so nodes differing only in case count as the same.
            importedRegistries.Add("node=" + node.Key.ToLower());
        }

        public bool IsImported(RegistryImportTreeNode node) {
            return importedRegistries.Contains("node=" + node.Key.ToLower());
        }

        public void MarkImported(RegistryImportItem item) {
            importedRegistries.Add("key=" + item.Key.ToLower() + ";value=" + item.Name.SafeToString().ToLower());
        }

        public bool IsImported(RegistryImportItem item) {
            return importedRegistries.Contains("key=" + item.Key.ToLower() + ";value=" + item.Name.SafeToString().ToLower());
        }

        public RegistryImportTreeNode RootNode => rootNode;

        /// <summary>
        /// Example: an item with key "Software\Foo\Bar" creates or reuses nodes "Software",
        /// "Software\Foo" and "Software\Foo\Bar", then adds the item to the last one. Each node is
        /// indexed in lowercase and keeps the casing of the first item that created it.
        /// </summary>
        private void InitIndexedNodes(IEnumerable<RegistryImportItem> registryImportItems) {
            foreach (var item in registryImportItems) {
                var chars = "\\".ToCharArray();
                var parts = item.Key.Split(chars);
                
                var key = string.Empty;
                var current = rootNode;

                foreach (var keyPart in parts) {
                    if (key.IsNotEmpty()) {
                        key += "\\";
                    }
                    key += keyPart;
                    var childNode = indexedNodes[key.ToLower()];
                    if (childNode == null) {
                        childNode = new RegistryImportTreeNode(key);
                        current.AddChildNode(childNode);
                        indexedNodes[key.ToLower()] = childNode;
                    }
                    current = childNode;
                }
                current.AddItem(item);
            }
        }

        /// <summary>
        /// When several directory rows resolve to the same path, the first row in table order keeps
        /// it.
        /// </summary>
        private void InitDirectoryPathKeyMapping() {
            var directoryTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
            if (directoryTable != null) {
                foreach (var directoryRow in directoryTable.Rows) {
                    foreach (var path in GetMsiDirectoryPath(directoryRow)) {
                        var lowerCasedPath = path.Trim('\\').ToLower();
                        if (!directoryPathKeyMapping.ContainsKey(lowerCasedPath)) {
                            directoryPathKeyMapping[lowerCasedPath] = directoryRow["Directory"].ValueAsString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A predefined directory returns its own paths. Otherwise target names are joined while
        /// walking up through parents until a predefined ancestor is found, and each of its paths
        /// gets the joined relative part appended. Example: a row with DefaultDir "Tools", whose
        /// parent has "App" and whose grandparent is predefined with path P, yields P\App\Tools.
        /// With no predefined ancestor only the relative part is returned, or nothing if it is
        /// empty.
        /// </summary>
        private IEnumerable<string> GetMsiDirectoryPath(MsiDataRow directoryRow) {
            var predefinedDirectory = PredefinedDirectoryConfig.Default.GetDirectory(directoryRow["Directory"].ValueAsString());

            if (predefinedDirectory != null) {
                return GetPredefinedDirectoryPaths(predefinedDirectory);
            }

            var parentDirectory = FindParentDirectory(directoryRow);
            var currentCombinedName = GetTargetDir(directoryRow);
            while (parentDirectory != null) {

                var predefinedParentDir = PredefinedDirectoryConfig.Default.GetDirectory(parentDirectory["Directory"].ValueAsString());
                if (predefinedParentDir != null) {
                    var paths = GetPredefinedDirectoryPaths(predefinedParentDir);
                    // A predefined ancestor without paths, such as an x64 one on a 32-bit system,
                    // leaves this row with no paths either.
                    if (paths.IsEmpty()) {
                        return paths;
                    }
                    return GetPredefinedDirectoryPaths(predefinedParentDir).Select(x => System.IO.Path.Combine(x, currentCombinedName)).ToList();
                }

                var parentDefaultDir = GetTargetDir(parentDirectory);
                currentCombinedName = System.IO.Path.Combine(parentDefaultDir, currentCombinedName);
                directoryRow = parentDirectory;
                parentDirectory = FindParentDirectory(directoryRow);
            }
            if (currentCombinedName.IsNotEmpty()) {
                return currentCombinedName.ToSingletonList();
            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// A "." target means the row adds no path segment, so it maps to an empty string and
        /// Path.Combine leaves the other part unchanged.
        /// </summary>
        private string GetTargetDir(MsiDataRow directoryRow) {
            var defaultDir = DbFileNameUtils.GetTargetName(directoryRow["DefaultDir"].ValueAsString());
            return defaultDir != "." ? defaultDir : string.Empty;
        }

        private MsiDataRow FindParentDirectory(MsiDataRow row) {
            return row.Table.FindRows().Where("Directory", row["Directory_Parent"].ValueAsString()).GetSingleResult();
        }

        /// <summary>
        /// On a 32-bit system x64 directories yield nothing. On a 64-bit system their x64 paths are
        /// preferred, and the other paths are used when none are marked x64.
        /// </summary>
        private IEnumerable<string> GetPredefinedDirectoryPaths(PredefinedDirectory predefinedDirectory) {
            if (!Environment.Is64BitOperatingSystem && predefinedDirectory.IsX64) {
                return Enumerable.Empty<string>();
            }

            IEnumerable<PredefinedDirectoryPath> x64Paths = null;
            if (Environment.Is64BitOperatingSystem) {
                x64Paths = predefinedDirectory.Paths.Where(x => x.IsX64Path).ToList();
            }
            if (x64Paths.IsEmpty()) {
                x64Paths = predefinedDirectory.Paths.Where(x => !x.IsX64Path).ToList();
            }
            return x64Paths.Select(x => x.Path).ToList();
        }


        /// <summary>
        /// Resolves each File row through its Component and that component's Directory to full
        /// paths. Each key is the lowercased directory path joined with the long target file name,
        /// e.g. "C:\App\" and "Tool.exe" give "c:\app\tool.exe". The first file to claim a path
        /// keeps it, and nothing is mapped unless all three tables exist.
        /// </summary>
        private void InitFilePathKeyMapping() {
            var fileTable = MsiDatabaseManager.GetDatabase().FindTable("File");
            var componentTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
            var directoryTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
            if (fileTable != null && componentTable != null && directoryTable != null) {
                foreach (var fileRow in fileTable.Rows) {
                    var fileName = DbFileNameUtils.GetTargetName(fileRow["FileName"].ValueAsString());
                    var componentRow = componentTable.FindRows().Where("Component", fileRow["Component_"].ValueAsString()).GetSingleResult();
                    if (componentRow != null) {
                        var directoryRow = directoryTable.FindRows().Where("Directory", componentRow["Directory_"].ValueAsString()).GetSingleResult();
                        if (directoryRow != null) {
                            foreach (var directoryPath in GetMsiDirectoryPath(directoryRow)) {
                                var path = (directoryPath.Trim('\\') + "\\" + fileName).ToLower();
                                if (!filePathKeyMapping.ContainsKey(path)) {
                                    filePathKeyMapping[path.ToLower()] = fileRow["File"].ValueAsString();
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public class RegistryImportItem {
        public RegistryImportItem(string key, RegistryValueKind type, string name, object value) {
            Key = key;
            Type = type;
            Name = name;
            Value = value;
        }
        public RegistryImportItem(string key, RegistryValueKind type, string name, object value, object originalValue) {
            Key = key;
            Type = type;
            Name = name;
            Value = value;
            OriginalValue = originalValue;
        }

        public string Key { get; private set; }
        public RegistryValueKind Type { get; private set; }
        public string Name { get; private set;  }
        public object Value { get; private set; }
        public object OriginalValue { get;  private set; }
    }

    /// <summary>
    /// Providers run in the order of this list.
    /// </summary>
    public class RegistryImportService : IRegistryImportService {
        readonly IEnumerable<IRegistryImportProvider> registryImportProviders = new List<IRegistryImportProvider> {
            new CLSIDRegistryImportProvider(),
            new FileExtensionRegistryImportProvider(),
            new EnvironmentRegistryImportProvider(),
            new ServicesRegistryImportProvider(),
            new ODBCDataSourceRegistryImportProvider(),
            new ODBCDriverRegistryImportProvider(),
            new HKLMDefaultRegistryImportProvider(),
            new DefaultRegistryImportProvider()
        };

        public void Import(IEnumerable<RegistryImportItem> importItems) {
            var context = new RegistryImportContext(importItems);
            registryImportProviders.ForEach(x => x.Import(context));
            // Runs after every provider, so it sees the Registry table as the providers left it.
            UpdateHKCUX64InterfaceAttributes();
        }

        /// <summary>
        /// On a 64-bit system, sets bit 256 in the component Attributes for each Registry row with
        /// Root 0 and a key under Interface\ or CLSID\. Rows without a component and the component
        /// named HKCR_NonMapped are skipped.
        /// </summary>
        private void UpdateHKCUX64InterfaceAttributes() {
            if (Environment.Is64BitOperatingSystem) {
                var registryTable = MsiDatabaseManager.GetDatabase().FindTable("Registry");
                var componentTable = MsiDatabaseManager.GetDatabase().FindTable("Component");

                if (registryTable != null && componentTable != null) {
                    try {
                        // The component view stays open for the whole scan and is closed in
                        // finally even when an update throws.
                        componentTable.OpenView();
                        foreach (var row in registryTable.Rows) {
                            if (row["Root"].Value != null && row["Root"].Value.ToInt() == 0 && (row["Key"].ValueAsString().StartsWith(@"Interface\", StringComparison.OrdinalIgnoreCase)
                                || row["Key"].ValueAsString().StartsWith(@"CLSID\", StringComparison.OrdinalIgnoreCase))) {
                                if (row["Component_"].Value.IsNotEmpty()) {
                                    var componentKey = row["Component_"].Value;
                                    var componentRow = componentTable.FindRows().Where("Component", componentKey).GetSingleResult();
                                    if (componentRow != null && !componentKey.Equals("HKCR_NonMapped")) {
                                        var attributeValue = componentRow["Attributes"].Value.ToInt();
                                        // The bit is added only when it is not already set,
                                        // which keeps the update from adding it twice.
                                        if ((attributeValue & 256) == 0) {
                                            componentRow["Attributes"].Value = attributeValue | 256;
                                        }
                                    }
                                }
                            }
                        }
                    } finally {
                        componentTable.CloseView();
                    }
                }
            }
        }
    }

    public class RegistryImportTreeNode : BaseTreeNode<RegistryImportTreeNode, RegistryImportItem> {
        /// <summary>
        /// Indexes values by lowercased name, with a null name stored under the empty string; a
        /// later value with the same name replaces the earlier one in this index.
        /// </summary>
        private readonly IDictionary<string, RegistryImportItem> IndexedItems = new SafeKeyAccessDictionary<string, RegistryImportItem>();
        
        public RegistryImportTreeNode(string key) {
            Key = key;
        }

        public string Key { get; private set; }

        /// <summary>
        /// The last segment of the key, e.g. "Bar" for "Software\Foo\Bar"; null for the empty root
        /// key.
        /// </summary>
        public string SubKey => Key.IsNotEmpty() ? Key.Split(@"\".ToCharArray()).Last() : null; 

        public override void AddItem(RegistryImportItem item) {
            base.AddItem(item);
            IndexedItems[item.Name == null ? string.Empty : item.Name.ToLower()] = item;
        }

        public override void AddItems(IEnumerable<RegistryImportItem> items) {
            base.AddItems(items);
            foreach (var item in items) {
                IndexedItems[item.Name == null ? string.Empty : item.Name.ToLower()] = item;
            }
        }

        /// <summary>
        /// Calling with no argument looks up the value stored under a null name.
        /// </summary>
        public RegistryImportItem FindRegValueByName(string name = null) {
            return IndexedItems[name == null ? string.Empty : name.ToLower()];
        }
    }
}
