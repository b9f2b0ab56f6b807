/*
 * Keeps a tree of registry key nodes built from the open installer database's Registry and
 * RemoveRegistry tables, and hands its roots to the view. Database and table events check whether
 * a change touches those tables, the Property table's ALLUSERS row or the MsiLockPermissionsEx
 * table. If it does, they queue a rebuild on a background worker. Each rebuild creates fresh nodes
 * in a new map keyed by full key path, fills and orders them, then carries expansion, visibility
 * and selection over from the last completed map before swapping it in and raising a change on
 * RegistryTree. Opening a database builds synchronously instead, after waiting for any queued
 * work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using GongSolutions.Wpf.DragDrop;
using SelraTix.Commands;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.UI.Permissions;

namespace SelraTix.ViewModels {
    public class RegistryEditorViewModel : NotifyPropertyChangedSupport {

        private RegistryTreeViewNode selectedItem;
        private RegistryTreeViewItem selectedRegistry;
        /// <summary>
        /// Current tree, mapping each full path such as "&lt;root&gt;\Software\Vendor" to its node.
        /// Keys compare case-insensitively, so paths that differ only in case share one node.
        /// GetRoots reads this map, so the view sees whichever map was swapped in last.
        /// </summary>
        private SafeKeyAccessDictionary<string, RegistryTreeViewNode> nodeMap = new SafeKeyAccessDictionary<string, RegistryTreeViewNode>(StringComparer.OrdinalIgnoreCase);
        private ObservableList<RegistryTreeViewItem> selectedRegistries;
        /// <summary>
        /// While true, RebuildRegistryTree does nothing; SuppressTreeRebuild sets it and
        /// UnsuppressTreeRebuild clears it.
        /// </summary>
        private bool suppressTreeRebuild = false;

        /// <summary>
        /// Snapshot of the last map that finished building, used as the source of expansion,
        /// visibility and selection for the next build; a cancelled build leaves it unchanged.
        /// </summary>
        private SafeKeyAccessDictionary<string, RegistryTreeViewNode> lastSuccessfulBuild = new SafeKeyAccessDictionary<string, RegistryTreeViewNode>();

        /// <summary>
        /// Runs rebuilds off the caller's thread and supplies the cancellation token that each
        /// build checks.
        /// </summary>
        private QueueableWorker registryTreeRebuilder = new QueueableWorker();

        public RegistryEditorViewModel() {
            SelectedRegistries = new ObservableList<RegistryTreeViewItem>();
            Commands = new RegistryEditorCommands(this);
            DropTarget = new RegistryEditorViewModelDropTarget(this);
        }

        /// <summary>
        /// Computed anew on every read from nodeMap, so the view only shows a new tree when a
        /// change notification for this property makes it read again.
        /// </summary>
        public IReadOnlyCollection<RegistryTreeViewNode> RegistryTree => GetRoots();

        public RegistryTreeViewNode SelectedItem {
            get => selectedItem;
            set {
                selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public RegistryTreeViewItem SelectedRegistry {
            get => selectedRegistry;
            set {
                selectedRegistry = value;
                OnPropertyChanged(nameof(SelectedRegistry));
            }
        }

        public ObservableList<RegistryTreeViewItem> SelectedRegistries {
            get => selectedRegistries;
            set => SetProperty(ref selectedRegistries, value, nameof(SelectedRegistries));
        }

        /// <summary>
        /// Builds a new map and swaps it in, after carrying expansion, visibility and selection over
        /// from the previous completed build. On cancellation the previous snapshot is kept, so the next
        /// build still restores from the last complete tree.
        /// </summary>
        private void BuildRegistryTree(CancellationToken cancellationToken) {
            SafeKeyAccessDictionary<string, RegistryTreeViewNode> newNodeMap = new SafeKeyAccessDictionary<string, RegistryTreeViewNode>(StringComparer.OrdinalIgnoreCase);
            InitRoots(newNodeMap);
            BuildTree(newNodeMap, cancellationToken);
            if (cancellationToken.IsCancellationRequested) {
                return;
            }
            ExpandFromPreviousBuild(newNodeMap, lastSuccessfulBuild);
            SelectFromPreviousBuild(newNodeMap, lastSuccessfulBuild);
            // The new map replaces nodeMap only after state has been restored, so GetRoots does
            // not read a map that this method is still filling.
            nodeMap = newNodeMap;
            lastSuccessfulBuild.Clear();
            lastSuccessfulBuild = new SafeKeyAccessDictionary<string, RegistryTreeViewNode>(nodeMap);
        }

        private void InitRoots(IDictionary<string, RegistryTreeViewNode> nodeMapToBuild) {
            // Creates a root node for each value of the root mapping, keyed by the root name
            // itself, so every row path can start from one of these entries.
            foreach (string regRoot in MsiDatabaseConstants.MsiRegRootToRegRoot.Values) {
                RegistryTreeViewNode root = new RegistryTreeViewNode {
                    IsRoot = true,
                    DisplayValue = regRoot
                };
                nodeMapToBuild[regRoot] = root;
            }
        }

        private void BuildTree(IDictionary<string, RegistryTreeViewNode> nodeMapToBuild, CancellationToken cancellationToken) {
            // Read once per build, because it decides which root a row with Root "-1" goes under.
            bool isPerMachineRegistration = MsiDatabaseManager.GetDatabase().IsPerMachineInstallation();
            MsiDataTable registryTable = MsiDatabaseManager.GetDatabase().FindTable("Registry");
            MsiDataTable removeRegistryTable = MsiDatabaseManager.GetDatabase().FindTable("RemoveRegistry");

            // Rows of both tables go into the same tree; either table may be absent, and with
            // neither the tree holds only the empty roots.
            List<MsiDataRow> combinedRows = new List<MsiDataRow>();
            if (registryTable != null) {
                combinedRows.AddRange(registryTable.Rows);
            }
            if (removeRegistryTable != null) {
                combinedRows.AddRange(removeRegistryTable.Rows);
            }

            foreach (MsiDataRow registryRow in combinedRows) {
                if (cancellationToken.IsCancellationRequested) {
                    return;
                }
                // Splits the Key into path segments on backslashes; the first alternative keeps a
                // run enclosed by the literal sequences [\[] and [\]] together as one segment even
                // if it contains backslashes.
                IEnumerable<Match> axises = Regex.Matches(registryRow["Key"].ValueAsString(), @"[^\\]*(\[\\\[\].*\[\\]\])|[^\\]+").Cast<Match>();
                // Example: a row with Root "2" and Key "Software\Vendor\App" walks the map keys
                // <root>, <root>\Software, <root>\Software\Vendor and <root>\Software\Vendor\App,
                // creating any that are missing, and the row is added to the last one.
                string registryRoot = TranslateRoot(registryRow["Root"].ValueAsString(), isPerMachineRegistration);
                RegistryTreeViewNode lastNode = nodeMapToBuild[registryRoot];
                // A null root lookup leaves the row out of the tree.
                if (lastNode != null) {
                    foreach (Match axis in axises) {
                        // registryRoot now accumulates the full path by appending each segment
                        // after a single backslash, so every map key is the root name followed by
                        // the key segments.
                        registryRoot += @"\" + axis;
                        RegistryTreeViewNode node = nodeMapToBuild[registryRoot];
                        if (node == null) {
                            node = new RegistryTreeViewNode();
                            node.DisplayValue = axis.SafeToString();
                            lastNode.AddChildNode(node);
                            nodeMapToBuild[registryRoot] = node;
                        }
                        lastNode = node;
                    }
                    // Each row becomes an item on the deepest node of its key, so rows with the
                    // same key share a node.
                    lastNode.AddItem(new RegistryTreeViewItem(registryRow));
                }
            }
            // This iterates the map passed in.
            foreach (RegistryTreeViewNode treeViewNode in nodeMapToBuild.Values) {
                if (cancellationToken.IsCancellationRequested) {
                    return;
                }
                // Sorting and permission marking run after all rows are placed, so each node is
                // ordered once. A cancellation part way through leaves some nodes unsorted, but
                // the caller then discards that map.
                treeViewNode.ApplyChildrenOrder();
                treeViewNode.ApplyItemOrder();
                SetPermissions(treeViewNode);
            }
        }

        /// <summary>
        /// Flags the node when at least one of its items has an MsiLockPermissionsEx row with Table
        /// "Registry" and LockObject equal to the item's RegistryKey. The loop stops once the flag
        /// is set. A node with no items keeps its flag, and a missing database or table makes the
        /// lookup false.
        /// </summary>
        private void SetPermissions(RegistryTreeViewNode node) {
            foreach (var registryTreeViewItem in node.Items) {
                if (node.IsPermissionsApplied) {
                    return;
                }
                node.IsPermissionsApplied = MsiDatabaseManager.GetDatabase()?.FindTable("MsiLockPermissionsEx")?.FindRows()
                    .Where("Table", "Registry")
                    .Where("LockObject", registryTreeViewItem.RegistryKey)
                    .GetSingleResult() != null;
            }
        }

        /// <summary>
        /// Matching is by map key, so a node whose path survives the rebuild keeps its state even
        /// though it is a new object. Expansion is only copied to nodes that still have children,
        /// while visibility is copied for every match; with an empty previous map nothing is
        /// restored.
        /// </summary>
        private void ExpandFromPreviousBuild(IDictionary<string, RegistryTreeViewNode> newBuild, IDictionary<string, RegistryTreeViewNode> previousBuild) {
            if (!previousBuild.IsNotEmpty()) {
                return;
            }
            foreach (KeyValuePair<string, RegistryTreeViewNode> previousBuilder in previousBuild) {
                RegistryTreeViewNode oldNode = previousBuilder.Value;
                RegistryTreeViewNode node = newBuild[previousBuilder.Key];
                if (node != null) {
                    if (node.Children.Count > 0) {
                        node.IsExpanded = oldNode.IsExpanded;
                    }
                    node.IsVisible = oldNode.IsVisible;
                }
            }
        }

        private void SelectFromPreviousBuild(IDictionary<string, RegistryTreeViewNode> newBuild, IDictionary<string, RegistryTreeViewNode> previousBuild) {
            if (!previousBuild.IsNotEmpty()) {
                return;
            }
            // Only the first selected node found in the previous map is restored.
            RegistryTreeViewNode nodeToSelect = previousBuild.Values.FirstOrDefault(x => x.IsSelected);
            if (nodeToSelect == null) {
                return;
            }
            // If the same path is still present, its new node is selected and the search stops.
            RegistryTreeViewNode trueNodeToSelect = newBuild[nodeToSelect.RegistryKey];
            if (trueNodeToSelect != null) {
                trueNodeToSelect.IsSelected = true;
                return;
            }

            // Otherwise the code climbs: lastNode ends as the nearest ancestor present in the new
            // build, and nodeToSelect as that ancestor's child on the path to the old selection.
            // Example: old selection <root>\A\B\C with B and C both gone; the loop stops at A with
            // nodeToSelect set to B.
            RegistryTreeViewNode lastNode = (RegistryTreeViewNode) nodeToSelect.Parent;
            RegistryTreeViewNode newBuildNode = newBuild[lastNode.RegistryKey];
            while (newBuildNode == null && lastNode.Parent != null) {
                nodeToSelect = lastNode;
                lastNode = (RegistryTreeViewNode) nodeToSelect.Parent;
                newBuildNode = newBuild[lastNode.RegistryKey];
            }
            if (newBuildNode == null || lastNode == null) {
                return;
            }
            // An ancestor left without children is selected itself.
            if (newBuildNode.Children.Count == 0) {
                newBuildNode.IsSelected = true;
                return;
            }

            // Example: the old parent had children [A, B, C] with C selected and C was removed;
            // index 2 equals the new count 2, so it drops to 1 and B is selected. Any index past
            // the end is clamped to the last child.
            int indexOfSelected = lastNode.Children.ToList().IndexOf(nodeToSelect);
            if (indexOfSelected >= newBuildNode.Children.Count) {
                indexOfSelected = newBuildNode.Children.Count - 1;
            }
            TreeViewNode<RegistryTreeViewItem> newNodeToSelect = newBuildNode.Children.ElementAt(indexOfSelected);
            newNodeToSelect.IsSelected = true;
        }

        /// <summary>
        /// Root "-1" is resolved by install type: the per-machine flag picks the "2" entry,
        /// otherwise the "1" entry; every other value is looked up as given.
        /// </summary>
        private string TranslateRoot(string root, bool isPreMachineInstallation) {
            if ("-1".Equals(root)) {
                return isPreMachineInstallation ? MsiDatabaseConstants.MsiRegRootToRegRoot["2"] : MsiDatabaseConstants.MsiRegRootToRegRoot["1"];
            }
            return MsiDatabaseConstants.MsiRegRootToRegRoot[root];
        }

        /// <summary>
        /// Applies the action to the node and then to each ancestor, stopping at the first parent
        /// that is null or not a RegistryTreeViewNode.
        /// </summary>
        private void WalkTreeUpWithAction(RegistryTreeViewNode node, Action<RegistryTreeViewNode> action) {
            RegistryTreeViewNode lastNode = node;

            while (lastNode != null) {
                action.Invoke(lastNode);
                lastNode = lastNode.Parent as RegistryTreeViewNode;
            }
        }

        /// <summary>
        /// Returns the nodes without a parent, sorted by display name, as a new read-only list on
        /// each call.
        /// </summary>
        public IReadOnlyCollection<RegistryTreeViewNode> GetRoots() {
            return nodeMap.Values.Where(x => x.Parent == null).OrderBy(x => x.DisplayValue).ToList().AsReadOnly();
        }

        public void RefreshView() {
            OnPropertyChanged(nameof(RegistryTree));
        }

        /// <summary>
        /// Also empties the snapshot, so the next build restores no expansion or selection.
        /// </summary>
        public void ClearView() {
            SelectedItem = null;
            SelectedRegistry = null;
            nodeMap.Clear();
            lastSuccessfulBuild.Clear();
            RefreshView();
        }

        public void RefreshNodeMap() {
            // Roots are taken before clearing, because GetRoots reads nodeMap itself.
            IReadOnlyCollection<RegistryTreeViewNode> roots = GetRoots();
            nodeMap.Clear();
            // Every node reachable from the roots is re-entered under its RegistryKey. The
            // snapshot is then replaced from the result, so the next build restores from the tree
            // as it now stands.
            roots.ForEach(root => root.WalkTreeDownWithAction(node => {
                    nodeMap[((RegistryTreeViewNode) node).RegistryKey] = (RegistryTreeViewNode) node;
                }
            ));
            lastSuccessfulBuild = new SafeKeyAccessDictionary<string, RegistryTreeViewNode>(nodeMap);
        }

        public void SelectRegistryTreeViewItem(string key) {
            // Unknown keys are ignored and the selection stays as it was.
            RegistryTreeViewNode registryTreeViewNode = nodeMap[key];
            if (registryTreeViewNode != null) {
                // Passing through null makes listeners see a change even when the same node is
                // requested again.
                if (SelectedItem == registryTreeViewNode) {
                    SelectedItem = null;
                }
                SelectedItem = registryTreeViewNode;
            }
        }

        [EventListener(Event = typeof(DatabaseOpenedEvent))]
        private void OnDatabaseOpened(DatabaseOpenedEvent appEvent) {
            appEvent.ProgressCallback?.SetMessage("Loading Registry Editor");
            // Any queued background rebuild is awaited first; then builds synchronously with a token
            // that is never cancelled, so the tree is complete before progress is reported.
            if (registryTreeRebuilder.IsBusy) {
                registryTreeRebuilder.Wait();
            }
            BuildRegistryTree(new CancellationToken());
            OnPropertyChanged(nameof(RegistryTree));
            appEvent.ProgressCallback?.AddProcessed();
        }

        [EventListener(Event = typeof(DatabaseClosedEvent))]
        private void OnDatabaseClosed() {
            nodeMap.Clear();
            RefreshView();
        }

        /// <summary>
        /// Table add, drop and import events all reduce to the table-name check in OnTableModified.
        /// </summary>
        [EventListener(Event = typeof(TableAddedEvent))]
        private void OnTableAdded(TableAddedEvent appEvent) {
            OnTableModified(appEvent.Table);
        }

        [EventListener(Event = typeof(TableDroppedEvent))]
        private void OnTableDropped(TableDroppedEvent appEvent) {
            OnTableModified(appEvent.Table);
        }

        [EventListener(Event = typeof(TableImportedEvent))]
        private void OnTableImported(TableImportedEvent appEvent) {
            OnTableModified(appEvent.Table);
        }

        [EventListener(Event = typeof(RowsAddedEvent))]
        private void OnRowsAdded(RowsAddedEvent appEvent) {
            OnRowsModified(appEvent.AddedRows);
        }

        [EventListener(Event = typeof(RowsDeletedEvent))]
        private void OnRowsDeleted(RowsDeletedEvent appEvent) {
            OnRowsModified(appEvent.DeletedRows);
        }

        [EventListener(Event = typeof(PrimaryKeyModifiedEvent))]
        private void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent) {
            // A changed primary key is checked through the row as it is after the change.
            OnRowsModified(new List<MsiDataRow> {
                appEvent.AddedRow
            });
        }

        [EventListener(Event = typeof(RowModifiedEvent))]
        public void OnRowModified(RowModifiedEvent appEvent) {
            OnRowsModified(new List<MsiDataRow> {
                appEvent.DataObject.Row
            });
        }

        [EventListener(Event = typeof(BulkCellUpdateEvent))]
        public void OnBulkCellUpdateEvent(BulkCellUpdateEvent @event) {
            // Registry, RemoveRegistry or permission cell changes rebuild at once; Property
            // changes rebuild only when ALLUSERS is modified, since that changes how root "-1"
            // is resolved.
            if (@event.ModifiedCells.Any(x => "Registry".Equals(x.TableName) || "RemoveRegistry".Equals(x.TableName) || "MsiLockPermissionsEx".Equals(x.TableName))) {
                RebuildRegistryTree();
                return;
            }
            // Each modified Property cell is resolved to its row by primary key, so that the row's
            // Property name can be compared.
            if (@event.ModifiedCells.Any(x => "Property".Equals(x.TableName))) {
                IEnumerable<CellModifiedInfo> propModified = @event.ModifiedCells.Where(x => "Property".Equals(x.TableName));
                MsiDataTable propTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
                foreach (CellModifiedInfo prop in propModified) {
                    MsiDataRow row = propTable.FindRows().Where(prop.PrimaryKey).GetSingleResult();
                    if ("ALLUSERS".Equals(row["Property"].ValueAsString())) {
                        RebuildRegistryTree();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// A change to the Property table as a whole always rebuilds, since it may alter ALLUSERS.
        /// </summary>
        private void OnTableModified(MsiDataTable table) {
            if ("Registry".Equals(table.TableName) || "RemoveRegistry".Equals(table.TableName) || "Property".Equals(table.TableName) || "MsiLockPermissionsEx".Equals(table.TableName)) {
                RebuildRegistryTree();
            }
        }

        private void OnRowsModified(IEnumerable<MsiDataRow> rows) {
            // Table names are collected once; any Registry, RemoveRegistry or lock-permission row
            // triggers a rebuild at once, whatever the other rows are.
            List<string> tableNames = rows.Select(x => x.Table.TableName).Distinct().ToList();
            if (tableNames.ContainsAtLeastOne("Registry", "RemoveRegistry", "MsiLockPermissionsEx")) {
                RebuildRegistryTree();
                return;
            }
            if (tableNames.ContainsAtLeastOne("Property")) {
                foreach (MsiDataRow propertyRow in rows) {
                    if ("ALLUSERS".Equals(propertyRow["Property"].ValueAsString())) {
                        RebuildRegistryTree();
                        return;
                    }
                }
            }
        }

        [EventListener(Event = typeof(TransformAppliedEvent))]
        [EventListener(Event = typeof(TransformCreatedEvent))]
        [EventListener(Event = typeof(TransformRemovedEvent))]
        [EventListener(Event = typeof(MergeModuleAppliedEvent))]
        [EventListener(Event = typeof(DatabaseCleanedEvent))]
        [EventListener(Event = typeof(DatabaseRefreshedEvent))]
        [EventListener(Event = typeof(TemplateAppliedEvent))]
        [EventListener(Event = typeof(PermissionsAppliedEvent))]
        public void RebuildRegistryTree() {
            // While suppressed, calls are dropped, and UnsuppressTreeRebuild queues nothing by
            // itself, so a caller that needs the tree current afterwards must call
            // RebuildRegistryTree.
            if (!suppressTreeRebuild) {
                registryTreeRebuilder.Execute(tok => {
                        BuildRegistryTree(tok);
                        // A cancelled build keeps the previous nodeMap and does not notify the
                        // view.
                        if (!tok.IsCancellationRequested) {
                            RefreshView();
                        }
                    }
                );
            }
        }
        
        /// <summary>
        /// Blocks the caller until the queued rebuild finishes, and returns at once when the worker
        /// is idle.
        /// </summary>
        public void WaitForBuildToComplete() {
            if (registryTreeRebuilder.IsBusy) {
                registryTreeRebuilder.Wait();
            }
        }

        public void SuppressTreeRebuild() {
            suppressTreeRebuild = true;
        }

        public void UnsuppressTreeRebuild() {
            suppressTreeRebuild = false;
        }

        public IDropTarget DropTarget { get; }
        
        public RegistryEditorCommands Commands { get; }
        
        public RegistryFlyoutController RegistryFlyoutController {
            // Resolved from the dependency container on each read rather than held in a field.
            get { return DependencyManager.Find<RegistryFlyoutController>();}
        }

    }
}
