/*
 * Builds a navigable tree of install directories from the predefined directory configuration and
 * the Directory table of the open MSI database. It attaches each directory's File rows through the
 * Component table, and folds together nodes that resolve to the same folder. Orphaned,
 * self-parented and cyclic directories are collected under a separate error root. The lookup
 * methods read the caches that BuildDirectoryTree fills, so they only give results after a build.
 * Expansion, visibility and selection flags are carried from one finished build to the next by
 * directory key.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Models;
using SelraTix.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SelraTix.ViewModels
{
    public class DirectoryTree
    {
        /// <summary>
        /// Top-level nodes shown by the view: the TARGETDIR node when one exists, followed by the
        /// error root, which every finished build adds.
        /// </summary>
        private List<DirectoryTreeNode> RootNodes = new List<DirectoryTreeNode>();
        /// <summary>
        /// Maps every directory key to the node that now represents it. After merging, several keys
        /// point to one node, so the same node can appear more than once among the values. Callers
        /// treat a null result as an unknown key.
        /// </summary>
        private IDictionary<string, DirectoryTreeNode> DirectoryTreeNodeCache = new SafeKeyAccessDictionary<string, DirectoryTreeNode>();
        /// <summary>
        /// Component key to the Directory_ value of its Component row; a component listed twice
        /// keeps the last row's directory.
        /// </summary>
        private IDictionary<string, string> CompName_DirName_IndexMap = new SafeKeyAccessDictionary<string, string>();
        /// <summary>
        /// Directory key to the File rows whose component is placed in that directory.
        /// </summary>
        private MultiMap<string, MsiDataRow> Directory_Files_IndexMap = new MultiMap<string, MsiDataRow>();
        /// <summary>
        /// Directory key to all components placed in it; the reverse of the component map.
        /// </summary>
        private MultiMap<string, string> DirName_CompName_IndexMap = new MultiMap<string, string>();

        // following should ensure that after a rebuild the selection and expanded flags persist
        private IDictionary<string, DirectoryTreeNode> lastSuccesfulBuild = new SafeKeyAccessDictionary<string, DirectoryTreeNode>();

        /// <summary>
        /// Rebuilds all state from the current database. lastSuccesfulBuild is not cleared here,
        /// which lets the final step read the old flags from it. A cancellation returns at any
        /// check, leaving the caches half filled and the snapshot from the last finished build
        /// untouched.
        /// </summary>
        public void BuildDirectoryTree(CancellationToken cancellationToken)
        {
            RootNodes.Clear();
            DirectoryTreeNodeCache.Clear();
            CompName_DirName_IndexMap.Clear();
            DirName_CompName_IndexMap.Clear();
            Directory_Files_IndexMap.Clear();

            // Predefined directories seed the node set. WindowsVolume is left out, so a Directory
            // table row with that key can still add it below.
            var preDefinedDirs = from predef in PredefinedDirectoryConfig.Default.GetDirectories() where !"WindowsVolume".Equals(predef.Directory) select predef;

            IDictionary<string, DirectoryTreeNode> directories = new SafeKeyAccessDictionary<string, DirectoryTreeNode>();
            foreach (var dir in preDefinedDirs)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var node = new DirectoryTreeNode(dir)
                {
                    IsVisible = true
                };
                directories[dir.Directory] = node;
            }

            var directoryTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
            var directoryRows = directoryTable?.Rows;
            foreach (var row in directoryRows ?? Enumerable.Empty<MsiDataRow>())
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var directory = row["Directory"].ValueAsString();
                // A key already present, whether predefined or from an earlier row, keeps its
                // first node, so predefined entries win over table rows with the same key.
                if (directories[directory] == null)
                {
                    var parent = row["Directory_Parent"].ValueAsString();
                    var defaultDir = DbFileNameUtils.GetTargetName(row["DefaultDir"].ValueAsString(), false);
                    var node = new DirectoryTreeNode(new PredefinedDirectory(directory, parent, defaultDir));
                    directories[directory] = node;
                    node.IsVisible = true;
                }
            }

            // Collects every node that cannot hang under a proper parent. TARGETDIR, whose parent
            // in the MSI schema is empty or itself, lands here too and is taken out again below.
            var errorRootNode = new ErrorRootNode();
            foreach (var node in directories.Values)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // A parent key that is not a known node yields null and sends the node to the
                // error root.
                var parentNode = directories[node.DirectoryParent];
                if (parentNode != null)
                {
                    // A node listed as its own parent is a root in MSI terms; apart from
                    // TARGETDIR, it stays under the error root.
                    if (parentNode.Equals(node))
                    {
                        errorRootNode.AddChildNode(node);
                    }
                    else
                    {
                        var recursive = false;
                        // Scans the chain above the intended parent as linked so far; finding the
                        // node there means attaching it would close a loop. Links are made in
                        // iteration order, so the node whose link would complete the cycle is the
                        // one diverted.
                        parentNode.WalkTreeUpWithAction(ancestor =>
                        {
                            recursive |= (ancestor != null) && ancestor.Equals(node);
                        });

                        if (recursive)
                        {
                            // The cyclic node is wrapped and shown under the error root without
                            // joining the loop.
                            var recursiveNode = new RecursiveConnectedNode();
                            errorRootNode.AddChildNode(recursiveNode);
                            recursiveNode.AddChildNode(node);
                        }
                        else
                        {
                            parentNode.AddChildNode(node);
                        }
                    }
                }
                else
                {
                    errorRootNode.AddChildNode(node);
                }
            }

            // The first TARGETDIR node, if any, becomes the main root and is lifted out of the
            // error root before the roots are listed.
            var mainRootNode = GetMainRootNode(directories.Values);
            errorRootNode.RemoveChildNode(mainRootNode);

            if (mainRootNode != null)
            {
                RootNodes.Add(mainRootNode);
            }

            // The error root is added even when empty; ResetSettingsFromPreviousBuild decides
            // whether it is shown.
            RootNodes.Add(errorRootNode);

            // Order matters: the file map resolves each file through the component map, so the
            // component map is built first, and both must exist before files are attached.
            BuildCompNameDirNameIndexMap();
            BuildFileIndexMap();
            foreach (var node in RootNodes)
            {
                // Each node in both trees receives a DirectoryTreeNodeFile item for every File row
                // of its entries.
                node.WalkTreeDownWithAction(next =>
                {
                    var dirNode = next as DirectoryTreeNode;
                    dirNode.AddItems(GetFilesForDir(dirNode).Select(x => new DirectoryTreeNodeFile(x)));
                });
            }

            // Merging runs after files are attached, so the files already sit on the nodes being
            // merged. Children with DefaultDir "." are folded first, then nodes sharing a real
            // path, with the root nodes excluded from that second step.
            MergeDefaultDirsWithDot(RootNodes);
            var nodesToMerge = from x in directories.Values where x.MainEntry != null select x;
            MergeDupliateRealTargetPaths(nodesToMerge, RootNodes);

            // The cache is filled only after merging, from each surviving node's entries, so a key
            // that was merged away resolves to the node that absorbed it.
            foreach (var node in RootNodes)
            {
                node.WalkTreeDownWithAction(next =>
                {
                    var entryNode = (DirectoryTreeNode)next;
                    foreach (var entry in entryNode.Entries)
                    {
                        DirectoryTreeNodeCache[entry.Directory] = entryNode;
                    }
                });
            }

            // Values holds one reference per key, so a node carrying several entries is processed
            // once per entry.
            foreach (var node in DirectoryTreeNodeCache.Values)
            {
                node.BuildTargetPath();
                node.ApplyChildrenOrder();
                node.ApplyItemOrder();

                SetPermissions(node);
            }

            // following should ensure that after a rebuild the selection and expanded flags persist
            ResetSettingsFromPreviousBuild(cancellationToken);
        }

        /// <summary>
        /// The ?. chain short-circuits to null when the database or the MsiLockPermissionsEx table
        /// is missing, and the comparison turns that into false. Each file item is checked against
        /// its File key the same way.
        /// </summary>
        private void SetPermissions(DirectoryTreeNode node)
        {
            foreach (var entry in node.Entries)
            {
                // The loop stops at the first entry with a CreateFolder lock row. A flag already
                // true from an earlier visit of the same node skips all entries.
                if(node.IsPermissionsApplied)
                {
                    break;
                }

                node.IsPermissionsApplied = MsiDatabaseManager.GetDatabase()
                                                ?.FindTable("MsiLockPermissionsEx")
                                                ?.FindRows()
                                                .Where("Table", "CreateFolder")
                                                .Where("LockObject", entry.Directory).GetSingleResult() != null;
            }
            foreach(var item in node.Items)
            {
                item.IsPermissionsApplied = MsiDatabaseManager.GetDatabase()
                                                ?.FindTable("MsiLockPermissionsEx")
                                                ?.FindRows()
                                                .Where("Table", "File")
                                                .Where("LockObject", item.FileKey).GetSingleResult() != null;
            }
        }

        /// <summary>
        /// Runs only for an uncancelled build. Flags are copied by directory key, so a node reached
        /// through several keys takes the flags of the last key visited. On the first build, with
        /// no snapshot, every root starts visible and expanded.
        /// </summary>
        private void ResetSettingsFromPreviousBuild(CancellationToken cancellationToken)
        {
            if (!cancellationToken.IsCancellationRequested)
            {
                if (lastSuccesfulBuild.Count > 0)
                {
                    foreach (var kvp in lastSuccesfulBuild)
                    {
                        var oldNode = kvp.Value;
                        var newNode = DirectoryTreeNodeCache[kvp.Key];

                        if (newNode != null)
                        {
                            // Expansion is copied only onto nodes that have children; a childless
                            // node keeps its default.
                            if(newNode.Children.IsNotEmpty())
                            {
                                newNode.IsExpanded = oldNode.IsExpanded;
                            }
                            // A node with files anywhere below it is forced visible even if it was
                            // hidden before; an empty one keeps its old visibility.
                            if (newNode.ItemCountInNodeAndChildren > 0)
                            {
                                newNode.IsVisible = true;
                            }
                            else
                            {
                                newNode.IsVisible = oldNode.IsVisible;
                            }
                            newNode.IsSelected = oldNode.IsSelected;
                        }
                    }
                }
                else
                {
                    foreach(var node in RootNodes)
                    {
                        node.IsVisible = true;
                        node.IsExpanded = true;
                    }
                }

                // Runs after the per-key copy and can add a selection when the old selected node's
                // key is gone.
                ReselectTreeViewItemsAfterRebuild(DirectoryTreeNodeCache, lastSuccesfulBuild);

                foreach(var rootNode in RootNodes)
                {
                    if(rootNode is ErrorRootNode)
                    {
                        // The error root is shown and opened only when something landed in it,
                        // overriding the flags set above.
                        rootNode.IsVisible = rootNode.Children.Count > 0;
                        rootNode.IsExpanded = rootNode.Children.Count > 0;
                    }
                }

                lastSuccesfulBuild.Clear();
                // The finished cache becomes the snapshot the next rebuild restores from.
                lastSuccesfulBuild = new SafeKeyAccessDictionary<string, DirectoryTreeNode>(DirectoryTreeNodeCache);
            }
        }

        /// <summary>
        /// Restores the selection. If the old node is gone, the selection moves to the nearest
        /// ancestor that still exists and there picks the child at the old position, or the last
        /// child when the old position is past the end.
        /// </summary>
        private void ReselectTreeViewItemsAfterRebuild(IDictionary<string, DirectoryTreeNode> newBuild, IDictionary<string, DirectoryTreeNode> previousBuild)
        {
            var formerlySelected = previousBuild.Values.FirstOrDefault(x => x.IsSelected);
            if (formerlySelected != null)
            {
                // Looks up the old node's Directory key; if it still exists, that node is selected
                // directly.
                var reSelect = newBuild[formerlySelected.Directory];
                if (reSelect != null)
                {
                    reSelect.IsSelected = true;
                    return;
                }

                var parentNode = (DirectoryTreeNode)formerlySelected.Parent;
                if (parentNode == null)
                {
                    // Falls back to the first root, which is the main root whenever TARGETDIR
                    // exists.
                    RootNodes.First().IsSelected = true;
                    return;
                }

                var parentNodeNew = newBuild[parentNode.Directory];
                // Climbs the old tree, keeping formerlySelected as the child on the path, until an
                // ancestor's key exists in the new build or the old root is reached. If none
                // exists, nothing is selected.
                while (parentNodeNew == null && parentNode.Parent != null)
                {
                    formerlySelected = parentNode;
                    parentNode = (DirectoryTreeNode)formerlySelected.Parent;
                    parentNodeNew = newBuild[parentNode.Directory];
                }

                if (parentNodeNew != null && parentNode != null)
                {
                    if (parentNodeNew.Children.Count == 0)
                    {
                        parentNodeNew.IsSelected = true;
                        return;
                    }

                    // The index comes from the old parent's children, while it is applied to the
                    // new parent's children, whose count may differ, hence the clamp.
                    var index = parentNode.Children.ToList().IndexOf(formerlySelected);
                    // For example, an old parent with five children and the selection at index 4,
                    // against a new parent with three children, gives index 2.
                    if (index >= parentNodeNew.Children.Count)
                    {
                        index = parentNodeNew.Children.Count - 1;
                    }
                    parentNodeNew.Children.ElementAt(index).IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Resets everything including the snapshot, so the next build acts as a first build and
        /// opens all roots.
        /// </summary>
        public void Clear()
        {
            RootNodes.Clear();
            DirectoryTreeNodeCache.Clear();
            CompName_DirName_IndexMap.Clear();
            DirName_CompName_IndexMap.Clear();
            Directory_Files_IndexMap.Clear();
            lastSuccesfulBuild.Clear();
        }

        /// <summary>
        /// Fills both component maps only when the Component table has both Component and
        /// Directory_ columns; otherwise they stay empty and no file can be placed under a node.
        /// </summary>
        private void BuildCompNameDirNameIndexMap()
        {
            CompName_DirName_IndexMap.Clear();
            DirName_CompName_IndexMap.Clear();
            var componentTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
            if (componentTable != null)
            {
                if (componentTable.Columns.Where((x) => "Component".Equals(x.ColumnName)).Count() > 0)
                {
                    if (componentTable.Columns.Where((x) => "Directory_".Equals(x.ColumnName)).Count() > 0)
                    {
                        foreach (var compRow in componentTable.Rows)
                        {
                            CompName_DirName_IndexMap[compRow["Component"].ValueAsString()] = compRow["Directory_"].ValueAsString();
                            DirName_CompName_IndexMap.Put(compRow["Directory_"].ValueAsString(), compRow["Component"].ValueAsString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Files whose component has no recorded directory are skipped and appear under no node.
        /// </summary>
        private void BuildFileIndexMap()
        {
            Directory_Files_IndexMap.Clear();
            var msiFileTable = MsiDatabaseManager.GetDatabase().FindTable("File");
            if (msiFileTable != null && msiFileTable.HasColumn("File") && msiFileTable.HasColumn("Component_"))
            {
                foreach (var fileRow in msiFileTable.Rows)
                {
                    var dirKey = CompName_DirName_IndexMap[fileRow["Component_"].ValueAsString()];
                    if (dirKey != null)
                    {
                        Directory_Files_IndexMap.Put(dirKey, fileRow);
                    }
                }
            }
        }

        /// <summary>
        /// In the Windows Installer Directory table, a DefaultDir of "." places a directory in its
        /// parent's folder, so such children are merged into their parent. Predefined directories
        /// are never merged this way, and only parents with a MainEntry take part.
        /// </summary>
        private void MergeDefaultDirsWithDot(IEnumerable<DirectoryTreeNode> rootNodes)
        {
            foreach (var rootNode in rootNodes)
            {
                rootNode.WalkTreeDownWithAction(node =>
                {
                    if (((DirectoryTreeNode)node).MainEntry != null)
                    {
                        // Merge "."-Nodes with Main-Node as long as merging produces new default dirs with "."-Nodes
                        var toMerge = (from x in node.Children.Cast<DirectoryTreeNode>() where ".".Equals(x.DefaultDir) && !(PredefinedDirectoryConfig.Default.GetDirectoryKeys().Contains(x.Directory)) select x).ToList();
                        while (toMerge.IsNotEmpty())
                        {
                            foreach (var elementToBeMerged in toMerge)
                            {
                                node.MergeWith(elementToBeMerged);
                            }
                            toMerge = (from x in node.Children.Cast<DirectoryTreeNode>() where ".".Equals(x.DefaultDir) && !(PredefinedDirectoryConfig.Default.GetDirectoryKeys().Contains(x.Directory)) select x).ToList();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Groups candidate nodes by RealTargetPath, leaving out the root nodes, and merges each
        /// group of two or more into one node, preferring a Windows folder as the target. Other
        /// Windows folders in the group are removed from the sources and stay separate: with A and
        /// B as Windows folders and C not, A absorbs only C.
        /// </summary>
        private void MergeDupliateRealTargetPaths(IEnumerable<DirectoryTreeNode> nodesToMerge, IEnumerable<DirectoryTreeNode> except)
        {
            var realTargetGroups = (from x in nodesToMerge.Except(except) group x by x.RealTargetPath into g where g.Count() > 1 select g).ToList();
            foreach (var realTargetGroup in realTargetGroups)
            {
                var windowsNodes = realTargetGroup.Where(x => x.IsWindowsFolder);
                var mergeTargetNode = windowsNodes.Count() > 0 ? windowsNodes.First() : realTargetGroup.First();
                var mergeSourceNodes = realTargetGroup.Except(new[] { mergeTargetNode }).Except(windowsNodes).ToList();
                MergeDirectoryTreeNodes(mergeTargetNode, mergeSourceNodes);
            }
        }

        private void MergeDirectoryTreeNodes(DirectoryTreeNode mergeTarget, IEnumerable<DirectoryTreeNode> mergeSources)
        {
            foreach (var node in mergeSources)
            {
                mergeTarget.MergeWith(node);
            }
        }

        /// <summary>
        /// Resolves a component through its directory to the node's MSI target path. Returns the
        /// literal "&lt;Error&gt;" when the component, the node or the path is unknown or empty.
        /// </summary>
        public string GetPathByCompKey(string componentName)
        {
            var directoryName = CompName_DirName_IndexMap[componentName];
            if (!string.IsNullOrEmpty(directoryName))
            {
                var targetName = GetNodeByDirName(directoryName)?.MsiTargetPath;
                if (!string.IsNullOrEmpty(targetName))
                {
                    return targetName;
                }
            }
            return "<Error>";
        }

        /// <summary>
        /// Same lookup as GetPathByCompKey, but yields RealTargetPath, with the same
        /// "&lt;Error&gt;" result.
        /// </summary>
        public string GetRealPathByCompKey(string componentName)
        {
            var directoryName = CompName_DirName_IndexMap[componentName];
            if (!string.IsNullOrEmpty(directoryName))
            {
                var realTargetName = GetNodeByDirName(directoryName)?.RealTargetPath;
                if (!string.IsNullOrEmpty(realTargetName))
                {
                    return realTargetName;
                }
            }
            return "<Error>";
        }

        /// <summary>
        /// Collects the File rows of every entry, so a merged node lists the files of all
        /// directories folded into it.
        /// </summary>
        public ICollection<MsiDataRow> GetFilesForDir(DirectoryTreeNode node)
        {
            return node.Entries.SelectMany((entry) =>
            {
                return Directory_Files_IndexMap[entry.Directory];
            }).ToList();
        }

        /// <summary>
        /// Picks the first node keyed TARGETDIR and flags it as a root; returns null when the
        /// database has none.
        /// </summary>
        private DirectoryTreeNode GetMainRootNode(IEnumerable<DirectoryTreeNode> allNodes)
        {
            var targetDirNodes = allNodes.Where((x) => ("TARGETDIR".Equals(x.Directory)));
            if (targetDirNodes.Any())
            {
                var targetNode = targetDirNodes.ElementAt(0);
                targetNode.IsRoot = true;
                return targetNode;
            }
            return null;
        }

        /// <summary>
        /// Flags and returns the nodes with DefaultDir "." directly under TARGETDIR that are not
        /// predefined.
        /// </summary>
        private List<DirectoryTreeNode> GetSecondaryRoots(IEnumerable<DirectoryTreeNode> allNodes)
        {
            var roots = allNodes.Where((x) =>
            {
                return "."
                    .Equals(x.DefaultDir) &&
                    "TARGETDIR".Equals(x.DirectoryParent) &&
                    !PredefinedDirectoryConfig
                        .Default
                        .GetDirectoryKeys()
                        .Contains(x.Directory);
            }).ToList();

            roots.ForEach(x => x.IsRoot = true);
            return roots;
        }

        public string GetMsiTargetPathForDirectory(string directoryKey)
        {
            return GetNodeByDirName(directoryKey)?.MsiTargetPath;
        }

        /// <summary>
        /// Chooses the key column by the row's table. A File row's path is its component's
        /// directory path, a backslash, then the FileName value after GetTargetName. A null row or
        /// any other table gives null.
        /// </summary>
        public string GetMsiTargetPath(MsiDataRow row)
        {
            if ("Directory".Equals(row?.Table.TableName))
            {
                return GetNodeByDirName(row["Directory"].ValueAsString())?.MsiTargetPath;
            }
            else if ("Component".Equals(row?.Table.TableName))
            {
                return GetDirNodeForComponent(row["Component"].ValueAsString())?.MsiTargetPath;
            }
            else if ("File".Equals(row?.Table.TableName))
            {
                var node = GetDirNodeForComponent(row["Component_"].ValueAsString());
                if (node != null)
                {
                    return node.MsiTargetPath + "\\" + DbFileNameUtils.GetTargetName(row["FileName"].ValueAsString(), false);
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Mirrors GetMsiTargetPath with RealTargetPath, but appends the file name without
        /// inserting a separator.
        /// </summary>
        public string GetDiskTargetPath(MsiDataRow row)
        {
            if ("Directory".Equals(row?.Table.TableName))
            {
                return GetNodeByDirName(row["Directory"].ValueAsString())?.RealTargetPath;
            }
            else if ("Component".Equals(row?.Table.TableName))
            {
                return GetDirNodeForComponent(row["Component"].ValueAsString())?.RealTargetPath;
            }
            else if ("File".Equals(row?.Table.TableName))
            {
                var node = GetDirNodeForComponent(row["Component_"].ValueAsString());
                if (node != null)
                {
                    return (node.RealTargetPath + DbFileNameUtils.GetTargetName(row["FileName"].ValueAsString(), false));
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Returns the live list, which the next build or Clear empties and refills.
        /// </summary>
        public List<DirectoryTreeNode> GetRootNodes()
        {
            return RootNodes;
        }

        public string GetDirForComp(string componentName)
        {
            return CompName_DirName_IndexMap[componentName];
        }

        public ICollection<string> GetCompListForDir(string directoryName)
        {
            return DirName_CompName_IndexMap[directoryName];
        }

        public DirectoryTreeNode GetNodeByDirName(string directoryName)
        {
            return DirectoryTreeNodeCache[directoryName];
        }

        /// <summary>
        /// Null when the component has no recorded directory, or when that directory has no node in
        /// the cache.
        /// </summary>
        public DirectoryTreeNode GetDirNodeForComponent(string componentName)
        {
            var directoryName = CompName_DirName_IndexMap[componentName];
            if (directoryName != null)
            {
                return GetNodeByDirName(directoryName);
            }
            return null;
        }
    }
}
