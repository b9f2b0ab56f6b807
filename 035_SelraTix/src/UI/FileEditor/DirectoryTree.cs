/*
 * Builds an in-memory directory tree from the predefined directory configuration and the
 * database's Directory, Component, File and MsiLockPermissionsEx tables, then answers path and
 * lookup queries against it. BuildDirectoryTree must run before the query methods, because it
 * clears and refills the root list, the directory-key node cache and the component, directory and
 * file index maps that the getters read. Nodes are linked by parent key. Nodes with a missing,
 * self or cyclic parent go under an error root. Directories whose DefaultDir is "." and nodes that
 * share a real target path are merged, and each merged key still maps to the node that absorbed
 * it. Expansion, visibility and selection are carried over, by directory key, from the previous
 * completed build to the new nodes.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Msi.Builder;
using SelraTix.UI.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SelraTix.UI.FileEditor
{
    public class DirectoryTree
    {
        /// <summary>
        /// Invoked afresh for every database read, so each build and each permission lookup uses
        /// whatever database the provider returns at that moment.
        /// </summary>
        private readonly Func<MsiDatabase> _databaseProvider;
        /// <summary>
        /// Top-level nodes; after a build it holds the TARGETDIR node first when one exists, then
        /// the error root.
        /// </summary>
        private readonly List<DirectoryTreeNode> _rootNodes;
        

        /// <summary>
        /// Maps every directory key, including keys merged into another node, to the node that
        /// holds it; it is filled only near the end of a build, so nothing earlier in the build can
        /// look nodes up through it.
        /// </summary>
        private readonly IDictionary<string, DirectoryTreeNode> _directoryTreeNodeCache;
        /// <summary>
        /// Component key to its Directory_ value; when a component key repeats, the last row read
        /// wins.
        /// </summary>
        private readonly IDictionary<string, string> _compName_DirName_IndexMap;
        /// <summary>
        /// Directory key to every File row whose component is placed in that directory.
        /// </summary>
        private readonly MultiMap<string, MsiDataRow> _directory_Files_IndexMap;
        /// <summary>
        /// Reverse of the component map: directory key to all component keys placed in it.
        /// </summary>
        private readonly MultiMap<string, string> _dirName_CompName_IndexMap;

       
        /// <summary>
        /// Node cache of the last build that ran to completion; its old node instances supply the
        /// IsExpanded, IsVisible and IsSelected flags restored by the next build.
        /// </summary>
        private IDictionary<string, DirectoryTreeNode> _lastSuccesfulBuild;

        /// <summary>
        /// Uses MsiDatabaseManager.GetDatabase as the provider; the other constructor lets a caller
        /// supply a different database source.
        /// </summary>
        public DirectoryTree() : this(MsiDatabaseManager.GetDatabase)
        {

        }

        public DirectoryTree(Func<MsiDatabase> databaseProvider)
        {
            _databaseProvider = databaseProvider;
            _rootNodes = new List<DirectoryTreeNode>();
            _directoryTreeNodeCache = new SafeKeyAccessDictionary<string, DirectoryTreeNode>();
            _compName_DirName_IndexMap = new SafeKeyAccessDictionary<string, string>();
            _directory_Files_IndexMap = new MultiMap<string, MsiDataRow>();
            _dirName_CompName_IndexMap = new MultiMap<string, string>();
            _lastSuccesfulBuild = new SafeKeyAccessDictionary<string, DirectoryTreeNode>();

            
        }

        /// <summary>
        /// Rebuilds everything in a fixed order: create nodes, link parents, pick roots, index
        /// components and files, attach files, merge nodes, fill the key cache, compute paths and
        /// permissions, then restore UI state. The index maps must exist before files are attached,
        /// and the cache must be complete before paths are built. On cancellation it returns at
        /// once, leaving the tree cleared or half built while the previous snapshot is kept, so a
        /// later complete build still restores the old UI state.
        /// </summary>
        public void BuildDirectoryTree(CancellationToken cancellationToken)
        {
            _rootNodes.Clear();
            _directoryTreeNodeCache.Clear();
            _compName_DirName_IndexMap.Clear();
            _dirName_CompName_IndexMap.Clear();
            _directory_Files_IndexMap.Clear();

            // Working map for this build only; lookups in it are compared with null below to tell
            // unknown keys apart.
            var nodesByDirectory = new SafeKeyAccessDictionary<string, DirectoryTreeNode>();

            // Predefined directories are added first, so when the Directory table repeats one of
            // their keys the predefined entry is kept; WindowsVolume is left out of the tree.
            foreach (var dir in PredefinedDirectoryConfig.Default.GetDirectories().Where(x => !"WindowsVolume".Equals(x.Directory)))
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                    

                var directoryTreeNode = new DirectoryTreeNode(dir)
                {
                    IsVisible = true
                };
                nodesByDirectory[dir.Directory] = directoryTreeNode;
            }

            // A database with no Directory table yields no rows, and the tree then holds only the
            // predefined directories.
            var directoryRows = _databaseProvider.Invoke().FindTable("Directory")?.Rows;

            foreach (var row in directoryRows ?? Enumerable.Empty<MsiDataRow>())
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var dirKey = row["Directory"].ValueAsString();
                // Only keys not already known create a node; a later row with the same key as an
                // earlier one is ignored.
                if (nodesByDirectory[dirKey] == null)
                {
                    var dirKeyParent = row["Directory_Parent"].ValueAsString();
                    var defaultDir = DbFileNameUtils.GetTargetName(row["DefaultDir"].ValueAsString(), false);
                    var node = new DirectoryTreeNode(new PredefinedDirectory(dirKey, dirKeyParent, defaultDir));

                    nodesByDirectory[dirKey] = node;
                    node.IsVisible = true;
                }
            }

            // Collects nodes that cannot hang under a real parent; the main root is taken out of
            // it again after this loop.
            var errorRootNode = new ErrorRootNode();
            foreach (var node in nodesByDirectory.Values)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // A Directory_Parent that matches no node gives null, and the node goes under the
                // error root.
                var parent = nodesByDirectory[node.DirectoryParent];
                if (parent != null)
                {
                    // A directory naming itself as its own parent, as an MSI root may do, is
                    // parked under the error root.
                    if (parent.Equals(node))
                    {
                        errorRootNode.AddChildNode(node);
                    }
                    else
                    {
                        // Walks up from the intended parent; meeting this node on the way means
                        // linking it would close a cycle. Example: A names B as parent and B names
                        // A; if A is handled first it is attached under B, then for B the walk
                        // from A reaches B, so B is wrapped in a RecursiveConnectedNode under the
                        // error root instead of being linked.
                        var recursive = false;
                        parent.WalkTreeUpWithAction(parentNode =>
                        {
      
                            recursive |= parentNode != null && parentNode.Equals(node);
                        });
                        if (recursive)
                        {
                            var rereferencedNode = new RecursiveConnectedNode();
                            errorRootNode.AddChildNode(rereferencedNode);
                            rereferencedNode.AddChildNode(node);
                        }
                        else
                        {
                            parent.AddChildNode(node);
                        }
                    }
                }
                else
                {
                    errorRootNode.AddChildNode(node);
                }
            }

            // The first node keyed TARGETDIR becomes the main root and is removed from the error
            // root.
            var mainRootNode = GetMainRootNode(nodesByDirectory.Values);
            errorRootNode.RemoveChildNode(mainRootNode);
            if (mainRootNode != null)
            {
                _rootNodes.Add(mainRootNode);
            }

            // The error root is added even when empty; its visibility is decided at the end of the
            // build.
            _rootNodes.Add(errorRootNode);
            

            // The file index finds each file's directory through the component map, so the
            // component map must be built first.
            BuildCompNameDirNameIndexMap();
            BuildFileIndexMap();

            foreach (var rootNode in _rootNodes)
            {
                // Each node receives, as items, the File rows of every directory key it holds.
                rootNode.WalkTreeDownWithAction(next =>
                {
                    var directoryTreeNode = next as DirectoryTreeNode;

                    directoryTreeNode.AddItems(GetFilesForDir(directoryTreeNode).Select(x => new DirectoryTreeNodeFile(x)));
                });
            }

            // Dot directories are folded into their parents before duplicates are searched, so the
            // duplicate check compares the merged nodes.
            MergeDefaultDirsWithDot(_rootNodes);

            // Only nodes with a MainEntry take part, and the root nodes are excluded from merging.
            MergeDupliateRealTargetPaths(nodesByDirectory.Values.Where(x => x.MainEntry != null), _rootNodes);

            // Records the final owner of every directory key: after merging, the keys of an
            // absorbed node map to the node that absorbed it.
            foreach (var rootNode in _rootNodes)
            {
                rootNode.WalkTreeDownWithAction(next =>
                {
                    foreach(var directory in ((DirectoryTreeNode) next).Entries)
                    {
                        _directoryTreeNodeCache[directory.Directory] = (DirectoryTreeNode) next;
                    }
                });
            }

            // A node holding several keys appears once per key among the cache values, so these
            // steps can run more than once for it; target paths are built only here, after all
            // merging.
            foreach (var node in _directoryTreeNodeCache.Values)
            {
                node.BuildTargetPath();
                node.ApplyChildrenOrder();
                node.ApplyItemOrder();
                SetPermissions(node);
            }

            // Runs last because it looks nodes up in the freshly filled cache.
            ResetSettingsFromPreviousBuild(cancellationToken);
        }

        /// <summary>
        /// Unlike a build, this also drops the previous-build snapshot, so the next build starts
        /// with the roots visible and expanded instead of restoring old state.
        /// </summary>
        public void Clear() {
            _rootNodes.Clear();
            _directoryTreeNodeCache.Clear();
            _compName_DirName_IndexMap.Clear();
            _dirName_CompName_IndexMap.Clear();
            _directory_Files_IndexMap.Clear();
            _lastSuccesfulBuild.Clear();
        }

        /// <summary>
        /// Resolves component key to directory key to node and returns its MsiTargetPath; an
        /// unknown component, an empty directory key or an empty path all give the literal
        /// "&lt;Error&gt;" instead of null.
        /// </summary>
        public string GetPathByCompKey(string componentName)
        {
            var directoryName = _compName_DirName_IndexMap[componentName];

            if (!string.IsNullOrEmpty(directoryName))
            {
                var targetPath = GetNodeByDirName(directoryName)?.MsiTargetPath;

                if (!string.IsNullOrEmpty(targetPath))
                {
                    return targetPath;
                }
            }

            return "<Error>";
        }

        /// <summary>
        /// Same lookup as GetPathByCompKey but returns RealTargetPath, with the same
        /// "&lt;Error&gt;" fallback.
        /// </summary>
        public string GetRealPathByCompKey(string componentName)
        {
            var directoryName = _compName_DirName_IndexMap[componentName];

            if (!string.IsNullOrEmpty(directoryName))
            {
                var targetPath = GetNodeByDirName(directoryName)?.RealTargetPath;

                if (!string.IsNullOrEmpty(targetPath))
                {
                    return targetPath;
                }
            }

            return "<Error>";
        }

        /// <summary>
        /// A merged node owns several directory keys, so the files of all of them are joined into
        /// one list.
        /// </summary>
        public ICollection<MsiDataRow> GetFilesForDir(DirectoryTreeNode node)
        {
            return node.Entries.SelectMany(entry => _directory_Files_IndexMap[entry.Directory]).ToList();
        }

        public string GetMsiTargetPathForDirectory(string directoryKey)
        {
            return GetNodeByDirName(directoryKey)?.MsiTargetPath;
        }

        /// <summary>
        /// Dispatches on the row's table. A Directory row is looked up by its key, a Component row
        /// by its directory, and a File row gets its component's directory path plus a backslash
        /// and the target name taken from FileName. Any other table, or a null row, gives null.
        /// </summary>
        public string GetMsiTargetPath(MsiDataRow row)
        {
            if ("Directory".Equals(row?.Table.TableName))
            {
                return GetNodeByDirName(row["Directory"].ValueAsString())?.MsiTargetPath;
            }

            if ("Component".Equals(row?.Table.TableName))
            {
                return GetDirNodeForComponent(row["Component"].ValueAsString())?.MsiTargetPath;
            }

            if ("File".Equals(row?.Table.TableName))
            {
                var dirNode = GetDirNodeForComponent(row["Component_"].ValueAsString());
                return dirNode == null ? null : dirNode.MsiTargetPath + "\\" + DbFileNameUtils.GetTargetName(row["FileName"].ValueAsString(), false);
            }

            return null;
        }

        /// <summary>
        /// Resolves an MSI formatted reference to a disk path: "[#key]" names a File row, and any
        /// other string starting with "[" names a Directory row optionally followed by a relative
        /// part. Example: "[INSTALLDIR]\bin" gives key INSTALLDIR, skips its 10 characters plus the
        /// two brackets, trims the leading backslash and combines the directory path with "bin".
        /// Anything else, or an unknown key, gives null.
        /// </summary>
        public string GetDiskTargetPath(string formattedKey)
        {
            if (StringExtensions.IsEmpty(formattedKey))
            {
                return null;
            }

            formattedKey = formattedKey.Trim();

            // Tested before the plain "[" case because a file reference also starts with "[".
            if (formattedKey.StartsWith("[#") && formattedKey.EndsWith("]"))
            {
                // Keeps the characters between "[#" and the first "]".
                var key = string.Join(string.Empty, formattedKey.Skip(2).TakeWhile(c => c != ']'));
                var row = MsiDatabaseManager.GetDatabase().FindTable("File")?.FindRows().Where("File", key)
                    .GetSingleResult();

                return GetDiskTargetPath(row);
            }

            if (formattedKey.StartsWith("[") )
            { 
                var key = string.Join(string.Empty, formattedKey.Skip(1).TakeWhile(c => c != ']'));
                var row = MsiDatabaseManager.GetDatabase().FindTable("Directory")?.FindRows().Where("Directory", key)
                    .GetSingleResult();

                var path = GetDiskTargetPath(row);

                if (StringExtensions.IsNotEmpty(path))
                {
                    // With nothing after the closing bracket, the relative part is empty and
                    // Path.Combine returns the directory path unchanged.
                    var relativePath = string.Join(string.Empty, formattedKey.Skip(key.Length + "[]".Length)).TrimStart(new[]{'\\'});
                    return Path.Combine(path, relativePath);
                }

            }

            return null;
        }

        /// <summary>
        /// Like GetMsiTargetPath but uses RealTargetPath; for File rows a backslash is added only
        /// when the directory path lacks one, so "C:\App\" and "C:\App" both give "C:\App\"
        /// followed by the file name.
        /// </summary>
        public string GetDiskTargetPath(MsiDataRow row)
        {
            if ("Directory".Equals(row?.Table.TableName))
            {
                return GetNodeByDirName(row["Directory"].ValueAsString())?.RealTargetPath;
            }

            if ("Component".Equals(row?.Table.TableName))
            {
                return GetDirNodeForComponent(row["Component"].ValueAsString())?.RealTargetPath;
            }

            if ("File".Equals(row?.Table.TableName))
            {
                var dirNode = GetDirNodeForComponent(row["Component_"].ValueAsString());
                var applyPath = dirNode?.RealTargetPath;
                if (applyPath != null && !applyPath.EndsWith("\\"))
                {
                    applyPath += "\\";
                }
                return dirNode == null ? null : applyPath + DbFileNameUtils.GetTargetName(row["FileName"].ValueAsString(), false);
            }

            return null;
        }

        /// <summary>
        /// Returns the live list, so callers see it change on the next build or Clear.
        /// </summary>
        public List<DirectoryTreeNode> GetRootNodes()
        {
            return _rootNodes;
        }

        public string GetDirForComp(string componentName)
        {
            return _compName_DirName_IndexMap[componentName];
        }

        public ICollection<string> GetCompListForDir(string directoryName)
        {
            return _dirName_CompName_IndexMap[directoryName];
        }

        /// <summary>
        /// Answers only after a completed build has filled the cache; a directory key merged into
        /// another node returns that node.
        /// </summary>
        public DirectoryTreeNode GetNodeByDirName(string directoryName)
        {
            return _directoryTreeNodeCache[directoryName];
        }

        /// <summary>
        /// Returns null when the component is not in the index.
        /// </summary>
        public DirectoryTreeNode GetDirNodeForComponent(string componentName)
        {
            var directoryName = _compName_DirName_IndexMap[componentName];

            if (directoryName != null)
            {
                return GetNodeByDirName(directoryName);
            }

            return null;
        }

        /// <summary>
        /// Restores selection by directory key. The first node selected in the old build is
        /// selected again if its key survived. Otherwise the code climbs the old ancestors until
        /// one exists in the new build and selects that ancestor's child at the old child index, or
        /// the ancestor itself when it has no children. With no old parent at all, the first root
        /// is selected.
        /// </summary>
        private void ReselectTreeViewItemsAfterRebuild(IDictionary<string, DirectoryTreeNode> newBuild,
            IDictionary<string, DirectoryTreeNode> previousBuild)
        {
            var lastSelected = previousBuild.Values.FirstOrDefault(x => x.IsSelected);
            if (lastSelected != null)
            {
                var directoryTreeNode = newBuild[lastSelected.Directory];
                if (directoryTreeNode != null)
                {
                    directoryTreeNode.IsSelected = true;
                }
                else
                {
                    var parent = (DirectoryTreeNode) lastSelected.Parent;
                    if(parent == null)
                    {
                        _rootNodes.First().IsSelected = true;
                        return;
                    }
                    var sameDirectory = newBuild[parent.Directory];

                    // Each step moves one level up, so lastSelected stays the old child of parent
                    // on the path. Example: if B was child 3 of A, B is gone and the new A has two
                    // children, the index is clamped and A's second child is selected.
                    while (sameDirectory == null && parent.Parent != null)
                    {
                        lastSelected = parent;
                        parent = (DirectoryTreeNode) lastSelected.Parent;
                        sameDirectory = newBuild[parent.Directory];
                    } 


                    if (sameDirectory != null && parent != null)
                    {
                        if (sameDirectory.Children.Count == 0)
                        {
                            sameDirectory.IsSelected = true;
                            return;   
                        }
                        var lastSelectedIndex = parent.Children.ToList().IndexOf(lastSelected);
                        // The removed nodes may have included the last children, so the index is
                        // clamped to the last remaining child.
                        if (lastSelectedIndex >= sameDirectory.Children.Count)
                        {
                            lastSelectedIndex = sameDirectory.Children.Count - 1;
                        }
                        sameDirectory.Children.ElementAt(lastSelectedIndex).IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Needs both the Component and Directory_ columns; without them both maps stay empty and
        /// every later component lookup misses.
        /// </summary>
        private void BuildCompNameDirNameIndexMap()
        {
            _compName_DirName_IndexMap.Clear();
            _dirName_CompName_IndexMap.Clear();

            var table = _databaseProvider.Invoke().FindTable("Component");

            if (table != null && table.Columns.Where(x => "Component".Equals(x.ColumnName)).Count() > 0)
            {
                if (table.Columns.Where(x => "Directory_".Equals(x.ColumnName)).Count() > 0)
                {
                    foreach (var row in table.Rows)
                    {
                        _compName_DirName_IndexMap[row["Component"].ValueAsString()] = row["Directory_"].ValueAsString();
                        _dirName_CompName_IndexMap.Put(row["Directory_"].ValueAsString(), row["Component"].ValueAsString());
                    }
                }
            }
        }

        /// <summary>
        /// A file whose component has no known directory is left out and appears under no node.
        /// </summary>
        private void BuildFileIndexMap()
        {
            _directory_Files_IndexMap.Clear();

            var table = _databaseProvider.Invoke().FindTable("File");

            if (table != null && table.HasColumn("File") && table.HasColumn("Component_"))
            {
                foreach (var row in table.Rows)
                {
                    var directory = _compName_DirName_IndexMap[row["Component_"].ValueAsString()];

                    if (directory != null)
                    {
                        _directory_Files_IndexMap.Put(directory, row);
                    }
                }
            }
        }

        /// <summary>
        /// In MSI a DefaultDir of "." places a directory at its parent's location, so such children
        /// that are not predefined directories are merged into their parent. Only nodes with a
        /// MainEntry are processed, and the children are queried again after each pass until none
        /// match.
        /// </summary>
        private void MergeDefaultDirsWithDot(IEnumerable<DirectoryTreeNode> rootNodes)
        {
            foreach (var rootNode in rootNodes)
            {
                rootNode.WalkTreeDownWithAction(node =>
                {
                    if (((DirectoryTreeNode) node).MainEntry != null)
                    {
                        var dotDirectories = node.Children.Cast<DirectoryTreeNode>().Where(x =>
                            ".".Equals(x.DefaultDir) && !PredefinedDirectoryConfig.Default.GetDirectoryKeys()
                                .Contains(x.Directory)).ToList();
                        while (dotDirectories.IsNotEmpty())
                        {
                            foreach (var dotDirectory in dotDirectories)
                            {
                                node.MergeWith(dotDirectory);
                            }

                            dotDirectories = node.Children.Cast<DirectoryTreeNode>().Where(x =>
                                ".".Equals(x.DefaultDir) && !PredefinedDirectoryConfig.Default.GetDirectoryKeys()
                                    .Contains(x.Directory)).ToList();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Groups the nodes by RealTargetPath and merges each group of two or more into one target.
        /// The first Windows folder node in the group is the target, or else the first node, and
        /// the other Windows folder nodes are not merged. Example: {W1, W2, B, C}, where W1 and W2
        /// are Windows folders, gives target W1 with sources B and C, while W2 stays separate.
        /// </summary>
        private void MergeDupliateRealTargetPaths(IEnumerable<DirectoryTreeNode> nodesToMerge,
            IEnumerable<DirectoryTreeNode> except)
        {
            // The nodes passed as except are removed before grouping, so none of them is either
            // target or source.
            var duplicates = nodesToMerge.Except(except).GroupBy(x => x.RealTargetPath).Where(g => g.Count() > 1).Select(g => g).ToList();

            foreach (var group in duplicates)
            {
                var withWindowsFolder = group.Where(x => x.IsWindowsFolder);

                var mergeTarget = withWindowsFolder.Count() > 0 ? withWindowsFolder.First() : group.First();
                var mergeSources = group.Except(new[] { mergeTarget }).Except(withWindowsFolder).ToList();

                MergeDirectoryTreeNodes(mergeTarget, mergeSources);
            }
        }

        private void MergeDirectoryTreeNodes(DirectoryTreeNode mergeTarget,
            IEnumerable<DirectoryTreeNode> mergeSources)
        {
            foreach (var mergeSource in mergeSources)
            {
                mergeTarget.MergeWith(mergeSource);
            }
        }

        /// <summary>
        /// Marks the chosen node IsRoot; returns null when no TARGETDIR node exists.
        /// </summary>
        private DirectoryTreeNode GetMainRootNode(IEnumerable<DirectoryTreeNode> allNodes)
        {
            var rootNodes = allNodes.Where(x => "TARGETDIR".Equals(x.Directory));
            if (rootNodes.Any())
            {
                var mainRootNode = rootNodes.ElementAt(0);
                mainRootNode.IsRoot = true;
                return mainRootNode;
            }

            return null;
        }

        //Directory with "." as default_dir all the contents copied into the TARGETDIR. Hence, TARGETDIR != the installation root location
        private List<DirectoryTreeNode> GetSecondaryRoots(IEnumerable<DirectoryTreeNode> allNodes)
        {
            var secondaryRoots = allNodes.Where(x => ".".Equals(x.DefaultDir)
                                                     && "TARGETDIR".Equals(x.DirectoryParent)
                                                     && !PredefinedDirectoryConfig.Default.GetDirectoryKeys()
                                                         .Contains(x.Directory)).ToList();

            secondaryRoots.ForEach(x => { x.IsRoot = true; });

            return secondaryRoots;
        }

        /// <summary>
        /// Flags the node when any of its directory keys has an MsiLockPermissionsEx row for the
        /// CreateFolder table, and flags each file item that has a row for the File table with its
        /// file key as LockObject.
        /// </summary>
        private void SetPermissions(DirectoryTreeNode node)
        {
            foreach(var dir in node.Entries)
            {
                // Once a node is flagged, the remaining keys are not queried, and a node already
                // flagged by an earlier call skips this loop.
                if(node.IsPermissionsApplied)
                {
                    break;
                }

                node.IsPermissionsApplied = _databaseProvider.Invoke()?.FindTable("MsiLockPermissionsEx")?.FindRows().Where("Table", "CreateFolder").Where("LockObject", dir.Directory).GetSingleResult() != null;
            }

            foreach(var file in node.Items)
            {
                file.IsPermissionsApplied = _databaseProvider.Invoke()?.FindTable("MsiLockPermissionsEx")?.FindRows().Where("Table", "File").Where("LockObject", file.FileKey).GetSingleResult() != null;
            }
        }

        /// <summary>
        /// Does nothing on cancellation, so the snapshot of the last completed build survives.
        /// </summary>
        private void ResetSettingsFromPreviousBuild(CancellationToken cancellationToken) {
            if(cancellationToken.IsCancellationRequested) {
                return;
            }

            // With a snapshot, flags are copied from each old node to the new node with the same
            // key; keys missing from the new build are skipped.
            if(_lastSuccesfulBuild.Count > 0) {
                foreach(var entry in _lastSuccesfulBuild) {
                    var prevNode = entry.Value;
                    var newNode = _directoryTreeNodeCache[entry.Key];

                    if (newNode != null)
                    {
                        // Expansion is restored only where the new node has children to show.
                        if (newNode.Children.IsNotEmpty())
                        {
                            newNode.IsExpanded = prevNode.IsExpanded;
                        }

                        // A node holding items, directly or below it, is always shown; an empty
                        // one keeps its old visibility.
                        if (newNode.ItemCountInNodeAndChildren > 0)
                        {
                            newNode.IsVisible = true;
                        }
                        else
                        {
                            newNode.IsVisible = prevNode.IsVisible;
                        }

                        newNode.IsSelected = prevNode.IsSelected;
                    }
                }
            } else {
                // First build, or first build after Clear: every root starts visible and expanded.
                foreach(var rootNode in _rootNodes) {
                    rootNode.IsVisible = true;
                    rootNode.IsExpanded = true;
                }
            }

            ReselectTreeViewItemsAfterRebuild(_directoryTreeNodeCache, _lastSuccesfulBuild);

            foreach(var node in _rootNodes) {
                // An error root is shown and expanded only when something was placed under it,
                // overriding any restored state.
                if(node is ErrorRootNode) {
                    node.IsVisible = node.Children.Count > 0;
                    node.IsExpanded = node.Children.Count > 0;
                }
            }

            _lastSuccesfulBuild.Clear();
            // Becomes the snapshot that the next build restores from.
            _lastSuccesfulBuild = new SafeKeyAccessDictionary<string, DirectoryTreeNode>(_directoryTreeNodeCache);
        }
    }
}
