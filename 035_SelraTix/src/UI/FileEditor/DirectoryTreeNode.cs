/*
 * A directory tree node for the file editor, backed by one main PredefinedDirectory entry plus
 * entries taken over from merged nodes, and holding DirectoryTreeNodeFile items that it reports as
 * sorted by FileName. It derives a display label, a real on-disk path built from predefined
 * directory config and parent nodes, and an MSI-style target path built from its chain of
 * ancestors. Edits to DefaultDir are validated through IDataErrorInfo and pushed to every entry.
 * Adding a .vbs file flags this node and its ancestors, and RefreshItems raises change notices up
 * the tree so ancestor labels update.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using SelraTix.Commons;
using SelraTix.Msi.Builder;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.UI.Common;

namespace SelraTix.UI.FileEditor
{
    public class DirectoryTreeNode : TreeViewNode<DirectoryTreeNodeFile>, IDataErrorInfo
    {
        /// <summary>
        /// These are the characters rejected in the target-name part of DefaultDir; the regex is a
        /// character class built from their escaped forms.
        /// </summary>
        private const string IllegalPathCharacters = "\\/:?*\"<>|";
        private static readonly Regex IllegalPathCharactersRegex
                = new Regex("[" + Regex.Escape(IllegalPathCharacters) + "]");

        private readonly List<PredefinedDirectory> _mergedEntries;
        /// <summary>
        /// Cached on the first read of RealTargetPath and not recomputed after that.
        /// </summary>
        private string _realTargetPath;
        /// <summary>
        /// Set only by BuildTargetPath; it stays null until that method runs.
        /// </summary>
        private string _msiTargetPath;
        private PredefinedDirectory _mainEntry;
        private bool _isEditing;
        private bool _isPermissionsApplied;
        private bool _isVBSFileInChildren;
        private bool _isVBSFileInNode;

        public DirectoryTreeNode(PredefinedDirectory entry)
        {
            _mainEntry = entry;
            _mergedEntries = new List<PredefinedDirectory>();
            _isEditing = false;
        }

        public string Directory
        {
            get { return _mainEntry.Directory; }
        }

        public string DirectoryParent
        {
            get { return _mainEntry.Parent; }
        }

        public string DefaultDir
        {
            get { return _mainEntry.DefaultDir; }
            set
            {
                _mainEntry.DefaultDir = value;
                // Entries includes the main entry, so the main entry and every merged entry end up
                // with the same value.
                foreach (PredefinedDirectory x in Entries)
                {
                    x.DefaultDir = value;
                }

                // DisplayValue is derived from DefaultDir, so bindings to the label are notified
                // as well.
                OnPropertyChanged("DefaultDir");
                OnPropertyChanged("DisplayValue");
            }
        }

        public PredefinedDirectory MainEntry
        {
            get { return _mainEntry; }
        }

        public ReadOnlyCollection<PredefinedDirectory> Entries
        {
            get
            {
                // A new list is built on every read, with the main entry first, so callers get a
                // snapshot that later merges do not change.
                var allEntries = new List<PredefinedDirectory> { _mainEntry };
                allEntries.AddRange(_mergedEntries);
                return new ReadOnlyCollection<PredefinedDirectory>(allEntries);
            }
        }

        public string RealTargetPath
        {
            get
            {
                // Computed once. A predefined Windows folder takes its path from config. Any other
                // node appends DefaultDir to its parent's real path, adding a backslash only if
                // the parent's path lacks one, and a root node uses its own DefaultDir. Example:
                // parent C:\Apps with DefaultDir Bin gives C:\Apps\Bin.
                if (_realTargetPath == null)
                {
                    if (IsWindowsFolder)
                    {
                        _realTargetPath = GetRealTargetPathFromEntry(_mainEntry);
                    }
                    else if (Parent != null)
                    {
                        _realTargetPath = ((DirectoryTreeNode)Parent).RealTargetPath;
                        if (!_realTargetPath.EndsWith("\\"))
                        {
                            _realTargetPath += "\\";
                        }

                        _realTargetPath += _mainEntry.DefaultDir;
                    }
                    else
                    {
                        _realTargetPath = _mainEntry.DefaultDir;
                    }
                }

                return _realTargetPath;
            }
        }

        public override string DisplayValue
        {
            get
            {
                // Predefined keys show as the bracketed key. Other nodes show DefaultDir, or the
                // key when DefaultDir is a lone dot. Example: DefaultDir Bin with an
                // ItemCountInNodeAndChildren of 3 gives Bin [3].
                if (PredefinedDirectoryConfig.Default.GetDirectoryKeys().Contains(Directory))
                {
                    return "[" + Directory + "]" + " [" + ItemCountInNodeAndChildren + "]";
                }

                return (!".".Equals(DefaultDir) ? DefaultDir : Directory) + " [" + ItemCountInNodeAndChildren + "]";
            }
        }

        public string MsiTargetPath
        {
            get { return _msiTargetPath; }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                _isEditing = value;
                OnPropertyChanged("IsEditing");
            }
        }

        public bool IsError
        {
            // True when the target name of DefaultDir contains an illegal character or starts or
            // ends with a space.
            get { return DirNameContainsIllegalPathCharacters() || DirNameStartsOrEndsWithWhitespace(); }
        }

        public bool IsErrorOrRecursiveNode
        {
            // Only the two placeholder root subclasses count; the tree drop target refuses them.
            get { return this is ErrorRootNode || this is RecursiveConnectedNode; }
        }

        #region IDataErrorInfo Members

        public string Error
        {
            // Always empty, because validation is done per property through the indexer.
            get { return string.Empty; }
        }

        public bool IsWindowsFolder
        {
            get { return PredefinedDirectoryConfig.Default.GetDirectoryKeys().Contains(MainEntry.Directory); }
        }

        public bool IsPermissionsApplied
        {
            get { return _isPermissionsApplied; }
            set
            {
                SetProperty(ref _isPermissionsApplied, value);
            }
        }

        public bool IsVBSFileInNode
        {
            get { return _isVBSFileInNode; }
            set
            {
                SetProperty(ref _isVBSFileInNode, value);
            }
        }

        public bool IsVBSFileInChildren
        {
            get { return _isVBSFileInChildren; }
            set
            {
                SetProperty(ref _isVBSFileInChildren, value);
            }
        }

        public string this[string propertyName]
        {
            get
            {
                // Only DefaultDir is validated. When the check finds an illegal character, the
                // getter itself strips every illegal character from the whole DefaultDir string,
                // for example a:b becomes ab. That runs the setter and updates all entries before
                // the message is returned, with the characters listed space-separated. Leading or
                // trailing spaces count for IsError but produce no message here.
                if ("DefaultDir".Equals(propertyName))
                {
                    if (DirNameContainsIllegalPathCharacters())
                    {
                        DefaultDir = IllegalPathCharactersRegex.Replace(DefaultDir, string.Empty);
                        return "A file name can't contain any of the following characters: " + string.Join(" ", IllegalPathCharacters.ToCharArray());
                    }
                }

                return null;
            }
        }

        #endregion

        public override void MergeWith(TreeViewNode<DirectoryTreeNodeFile> node)
        {
            // The other node's main and merged entries move into this node, and the other node is
            // emptied with its main entry set to null. It must not be read afterwards, since its
            // Directory and DefaultDir would dereference null.
            var treeNode = (DirectoryTreeNode)node;
            base.MergeWith(node);
            _mergedEntries.AddRange(treeNode.Entries);
            treeNode._mergedEntries.Clear();
            treeNode._mainEntry = null;
        }

        public override bool IsItemsSorted()
        {
            return true;
        }

        public override string OrderItemsBy(DirectoryTreeNodeFile item)
        {
            return item.FileName;
        }

        public override void AddItem(DirectoryTreeNodeFile item)
        {
            base.AddItem(item);

            // The .vbs check is case-insensitive, and a null FileName counts as no match.
            if (item.FileName?.EndsWith(".vbs", StringComparison.OrdinalIgnoreCase) ?? false)
            {
                IsVBSFileInNode = true;

                // Each node on the upward walk gets IsVBSFileInChildren, except this node and any
                // node that itself holds a .vbs file.
                WalkTreeUpWithAction((node) =>
                {
                    var treeNode = (DirectoryTreeNode)node;

                    if (treeNode == this || treeNode.IsVBSFileInNode)
                    {
                        return;
                    }

                    treeNode.IsVBSFileInChildren = true;
                });
            }
        }

        public void BuildTargetPath()
        {
            // Collects this node and its ancestors root-first, casting each parent to
            // DirectoryTreeNode.
            LinkedList<DirectoryTreeNode> nodes = new LinkedList<DirectoryTreeNode>();
            TreeViewNode<DirectoryTreeNodeFile> currentNode = Parent;

            nodes.AddFirst(this);
            while (currentNode != null)
            {
                nodes.AddFirst((DirectoryTreeNode)currentNode);
                currentNode = currentNode.Parent;
            }

            StringBuilder stringBuilder = new StringBuilder();

            // A lone TARGETDIR root gets [TARGETDIR] directly.
            if (nodes.Count == 1)
            {
                var node = nodes.First.Value;
                if ("TARGETDIR".Equals(node.Directory))
                {
                    _msiTargetPath = "[TARGETDIR]";

                    return;
                }
            }

            foreach (DirectoryTreeNode node in nodes)
            {
                // TARGETDIR or a predefined key throws away everything built so far and restarts
                // with the bracketed key, so the path begins at the deepest such ancestor. Other
                // nodes append DefaultDir plus a backslash, unless the node is the last one or the
                // last node's DefaultDir is a dot. Example: TARGETDIR, App, Bin gives
                // [TARGETDIR]App\Bin.
                if ("TARGETDIR".Equals(node.Directory) || PredefinedDirectoryConfig.Default.GetDirectoryKeys().Contains(node.Directory))
                {
                    stringBuilder.Clear();
                    stringBuilder.Append("[");
                    stringBuilder.Append(node.Directory);
                    stringBuilder.Append("]");
                }
                else
                {
                    stringBuilder.Append(node.DefaultDir);

                    if (!(".".Equals(nodes.Last.Value.DefaultDir)) && !node.Equals(nodes.Last.Value))
                    {
                        stringBuilder.Append("\\");
                    }
                }
            }

            _msiTargetPath = stringBuilder.ToString();
        }

        public void RefreshItems()
        {
            RefreshItems(true);
        }

        public void RefreshChildren()
        {
            OnPropertyChanged("Children");
        }

        private void RefreshItems(bool tree = true)
        {
            if (tree)
            {
                // Walks from this node upward and refreshes each node with tree set to false, so
                // ancestors whose labels count descendant items are redrawn too.
                WalkTreeUpWithAction(delegate (TreeViewNode<DirectoryTreeNodeFile> node) { ((DirectoryTreeNode)node).RefreshItems(false); });
            }
            else
            {
                OnPropertyChanged("DisplayValue");
                OnPropertyChanged("Items");
            }
        }

        private bool DirNameContainsIllegalPathCharacters()
        {
            // An empty DefaultDir is never reported, and only the target-name part returned by
            // DbFileNameUtils.GetTargetName is matched.
            return DefaultDir.IsNotEmpty() && IllegalPathCharactersRegex.IsMatch(DbFileNameUtils.GetTargetName(DefaultDir));
        }

        private bool DirNameStartsOrEndsWithWhitespace()
        {
            return DbFileNameUtils.GetTargetName(DefaultDir).StartsWith(" ") || DbFileNameUtils.GetTargetName(DefaultDir).EndsWith(" ");
        }

        private string GetRealTargetPathFromEntry(PredefinedDirectory entry)
        {
            // The path is chosen in order: a user-specific path when the database is not a
            // per-machine installation, then an x64 path on a 64-bit OS, then the first listed
            // path. A key absent from config yields an empty string.
            PredefinedDirectory directory = PredefinedDirectoryConfig.Default.GetDirectory(entry.Directory);

            if (directory != null)
            {
                PredefinedDirectoryPath directoryPath = null;

                if (!MsiDatabaseManager.GetDatabase().IsPerMachineInstallation())
                {
                    directoryPath = directory.Paths.FirstOrDefault(x => x.IsUserSpecificPath);
                }

                if (Environment.Is64BitOperatingSystem && directoryPath == null)
                {
                    directoryPath = directory.Paths.FirstOrDefault(x => x.IsX64Path);
                }

                if (directoryPath == null)
                {
                    directoryPath = directory.Paths.First();
                }

                return directoryPath.Path;
            }

            return string.Empty;
        }
    }
}
