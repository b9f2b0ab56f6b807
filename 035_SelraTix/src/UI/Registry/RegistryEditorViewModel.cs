/*
 * Keeps an in-memory tree of the database's registry keys for a WPF view, and rebuilds it whenever
 * database events touch the tables it depends on. A build reads the Registry and RemoveRegistry
 * rows and splits each Key into path segments under its translated root. Every node is indexed in
 * a case-insensitive map by its full path. The finished map replaces the live one, and the bound
 * root list is then reset on the UI thread. Expansion, visibility and selection carry over between
 * rebuilds by matching paths against a snapshot of the last completed build. Rebuilds are queued
 * on a worker and can be suppressed, while opening a database builds synchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GongSolutions.Wpf.DragDrop;
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Presentation;
using SelraTix.UI.Common;
using SelraTix.UI.Permissions;
using SelraTix.Utils;
using SelraTix.ViewModels;
using System.Windows;
using System.Text.RegularExpressions;

namespace SelraTix.UI.Registry;

public class RegistryEditorViewModel : NotifyPropertyChangedSupport
{
  /// <summary>
  /// Runs event-driven rebuilds away from the caller and supplies the cancellation token that each
  /// build checks.
  /// </summary>
  private readonly QueueableWorker _registryTreeRebuilder;
  /// <summary>
  /// Maps a full path (root string, then each key segment joined by backslashes) to its node.
  /// Lookups ignore case, and a null result means the path is absent.
  /// </summary>
  private SafeKeyAccessDictionary<string, RegistryTreeViewNode> _nodeMap;
  private readonly ObservableList<RegistryTreeViewNode> _registryTree;
  private RegistryTreeViewNode _selectedItem;
  private RegistryTreeViewItem _selectedRegistry;
  private IList _selectedRegistries;
  private bool _isViewSelected;
  /// <summary>
  /// While true, RebuildRegistryTree drops requests entirely rather than deferring them.
  /// </summary>
  private bool _suppressTreeRebuild;
  /// <summary>The snapshot of the node map last time the tree was successfully built.</summary>
  private SafeKeyAccessDictionary<string, RegistryTreeViewNode> _lastSuccessfulBuild;

  public string EditPermissionsHeader => "Edit Permissions";
  public string RemovePermissionsHeader => "Remove Permissions";
  public IList SelectedRegistries
  {
    get => _selectedRegistries;
    set => SetProperty(ref _selectedRegistries, value);
  }

  public RegistryEditorViewModel()
  {
    _registryTreeRebuilder = new QueueableWorker();
    _nodeMap = new SafeKeyAccessDictionary<string, RegistryTreeViewNode>(StringComparer.OrdinalIgnoreCase);
    _registryTree = new ObservableList<RegistryTreeViewNode>();
    _lastSuccessfulBuild = new SafeKeyAccessDictionary<string, RegistryTreeViewNode>();

    Commands = new RegistryEditorCommands(this);
    DropTarget = new RegistryEditorViewModelDropTarget(this);
  }

  public ObservableList<RegistryTreeViewNode> RegistryTree => _registryTree;

  public RegistryTreeViewNode SelectedItem
  {
    get => _selectedItem;
    set
    {
      _selectedItem = value;
      OnPropertyChanged("SelectedItem");
    }
  }

  public RegistryTreeViewItem SelectedRegistry
  {
    get => _selectedRegistry;
    set
    {
      _selectedRegistry = value;
      OnPropertyChanged("SelectedRegistry");
    }
  }

  public bool IsViewSelected
  {
    get => _isViewSelected;
    set => SetProperty(ref _isViewSelected, value);
  }

  public RegistryEditorCommands Commands { get; }

  public RegistryFlyoutController RegistryFlyoutController
  {
    // Resolved from the dependency manager on every read, not cached.
    get { return DependencyManager.Find<RegistryFlyoutController>(); }
  }

  public IDropTarget DropTarget { get; }

  /// <summary>
  /// Roots are the nodes without a parent, sorted by display text. The list is copied, so later
  /// changes to the map do not alter it.
  /// </summary>
  public IReadOnlyCollection<RegistryTreeViewNode> GetRoots()
  {
    return _nodeMap.Values
      .Where(x => x.Parent == null)
      .OrderBy(x => x.DisplayValue).ToList().AsReadOnly();
  }

  public void RefreshView()
  {
    RegistryTree.Reset(GetRoots());
  }

  public void ClearView()
  {
    SelectedItem = null;
    SelectedRegistry = null;
    _nodeMap.Clear();
    _lastSuccessfulBuild.Clear();
    RefreshView();
  }

  /// <summary>
  /// Re-indexes the map from the subtrees reachable from the current roots, so nodes detached from
  /// the tree drop out. The roots must be read before the map is cleared, because GetRoots draws
  /// them from the map. Afterwards the snapshot is rebuilt to match.
  /// </summary>
  public void RefreshNodeMap()
  {
    var roots = GetRoots();
    _nodeMap.Clear();
    roots.ForEach(root =>
    {
      root.WalkTreeDownWithAction(node =>
      {
        var registryNode = (RegistryTreeViewNode)node;
        _nodeMap[registryNode.RegistryKey] = registryNode;
      });
    });
    _lastSuccessfulBuild = new SafeKeyAccessDictionary<string, RegistryTreeViewNode>(_nodeMap);
  }

  public void SelectRegistryTreeViewItem(string key)
  {
    if (key.IsEmpty())
    {
      return;
    }

    // Trailing backslashes are trimmed so "A\B\" finds the map entry "A\B". A key made only of
    // backslashes becomes empty and is ignored.
    key = key.TrimEnd('\\');

    if (key.IsEmpty())
    {
      return;
    }

    var node = _nodeMap[key];

    if (node != null)
    {
      // Re-selecting the current node first clears the selection, so bindings see a real change
      // instead of the same value assigned again.
      if (SelectedItem == node)
      {
        SelectedItem = null;
      }

      if (!node.IsExpanded)
      {
        // Expands the node and every ancestor, so the selected node is visible in the view.
        node.WalkTreeUpWithAction(node => node.IsExpanded = true);
      }

      SelectedItem = node;
    }
  }

  [EventListener                (Event = typeof(TransformAppliedEvent))]
  [EventListener                (Event = typeof(TransformCreatedEvent))]
  [EventListener                (Event = typeof(TransformRemovedEvent))]
  [EventListener                (Event = typeof(MergeModuleAppliedEvent))]
  [EventListener                (Event = typeof(DatabaseCleanedEvent))]
  [EventListener                (Event = typeof(DatabaseRefreshedEvent))]
  [EventListener                (Event = typeof(TemplateAppliedEvent))]
  [EventListener                (Event = typeof(PermissionsAppliedEvent))]
  public void RebuildRegistryTree()
  {
    // A request made while suppressed is lost. Unsuppressing does not rebuild on its own, so
    // callers must call this method again if a rebuild is needed.
    if (!_suppressTreeRebuild)
    {
      _registryTreeRebuilder.Execute(tok =>
      {
        BuildRegistryTree(tok);
      });
    }
  }

  public void WaitForBuildToComplete()
  {
    // Blocks the caller until the queued build has finished, and returns at once if the worker is
    // idle.
    if (_registryTreeRebuilder.IsBusy)
    {
      _registryTreeRebuilder.Wait();
    }
  }

  public void SuppressTreeRebuild()
  {
    _suppressTreeRebuild = true;
  }

  public void UnsuppressTreeRebuild()
  {
    _suppressTreeRebuild = false;
  }

  /// <summary>
  /// Adds one row to the live tree without a full rebuild, using the same path splitting as
  /// BuildTree. It neither orders children nor sets permissions, and it does not refresh the view.
  /// A row whose root is not in the map adds nothing.
  /// </summary>
  public void AppendTreeFromRow(MsiDataRow row, bool isPreMachineInstallation, bool updateLastSuccessfulBuildMap = false)
  {
    // Splits the key on backslashes into non-empty segments. A segment containing a literal "[\[]"
    // ... "[\]]" span stays whole even if it holds backslashes. For example,
    // Software\MyApp\Settings gives three segments, and a doubled backslash creates no empty node.
    var matches = Regex.Matches(row["Key"].ValueAsString(), @"[^\\]*(\[\\\[\].*\[\\]\])|[^\\]+").Cast<Match>();
    var absoluteKey = TranslateRoot(row["Root"].ValueAsString(), isPreMachineInstallation);
    var node = _nodeMap[absoluteKey];

    if (node != null)
    {
      foreach (var match in matches)
      {
        absoluteKey += @"\" + match;

        var nextNode = _nodeMap[absoluteKey];

        if (nextNode == null)
        {
          nextNode = new RegistryTreeViewNode();
          nextNode.DisplayValue = match.SafeToString();
          node.AddChildNode(nextNode);
          _nodeMap[absoluteKey] = nextNode;
          // Copying the new node into the snapshot lets the next rebuild restore its expansion and
          // selection.
          if (updateLastSuccessfulBuildMap)
          {
            _lastSuccessfulBuild[absoluteKey] = nextNode;
          }
        }

        node = nextNode;
      }

      node.AddItem(new RegistryTreeViewItem(row));
    }
  }

  [EventListener(Event = typeof(DirectoriesAndFilesModifiedEvent))]
  private void OnDirectoriesAndFilesModifiedEvent(DirectoriesAndFilesModifiedEvent @event)
  {
    if (@event.RegistryModified)
    {
      RebuildRegistryTree();
    }
  }

  /// <summary>
  /// Runs on the worker with its token, or synchronously with a token that is never cancelled when
  /// a database opens.
  /// </summary>
  private void BuildRegistryTree(CancellationToken cancellationToken)
  {
    // The tree is built in a new map that replaces the current one only when the build finishes
    // uncancelled, so readers never see a partial tree; the snapshot of the last full build is
    // replaced then too.
    var nodeMap = new SafeKeyAccessDictionary<string, RegistryTreeViewNode>(StringComparer.OrdinalIgnoreCase);
    InitRoots(nodeMap);
    BuildTree(nodeMap, cancellationToken);

    if (!cancellationToken.IsCancellationRequested)
    {
      _nodeMap = nodeMap;
      // The old snapshot is kept in a local before being replaced, because expansion and selection
      // are restored from it.
      var previousBuild = _lastSuccessfulBuild;
      _lastSuccessfulBuild = new SafeKeyAccessDictionary<string, RegistryTreeViewNode>(_nodeMap);
      ExpandFromPreviousBuild(_nodeMap, previousBuild);
      RegistryTreeViewNode nextSelection = SelectFromPreviousBuild(_nodeMap, previousBuild);

      // The view collection and the selection are bound to the UI, so they are updated only on the
      // application's dispatcher. The new state is computed before that call.
      Application.Current.Invoke(() =>
      {
        RefreshView();
        SelectedItem = nextSelection;
      });
    }
  }

  /// <summary>
  /// Adds one root node for each value of the root table, keyed by its display string, so row roots
  /// can find a parent.
  /// </summary>
  private void InitRoots(IDictionary<string, RegistryTreeViewNode> nodeMap)
  {
    foreach (var root in MsiDatabaseConstants.MsiRegRootToRegRoot.Values)
    {
      RegistryTreeViewNode node = new RegistryTreeViewNode();
      node.IsRoot = true;
      node.DisplayValue = root;

      nodeMap[root] = node;
    }
  }

  private void BuildTree(IDictionary<string, RegistryTreeViewNode> nodeMap, CancellationToken cancellationToken)
  {
    // Read once per build, because it decides how a Root of -1 resolves for every row.
    bool isPreMachineInstallation = MsiDatabaseManager.GetDatabase().IsPerMachineInstallation();
    var registry = MsiDatabaseManager.GetDatabase().FindTable("Registry");
    var removeRegistry = MsiDatabaseManager.GetDatabase().FindTable("RemoveRegistry");
    List<MsiDataRow> rows = new List<MsiDataRow>();

    if (registry is not null)
    {
      rows.AddRange(registry.Rows);
    }

    if (removeRegistry is not null)
    {
      rows.AddRange(removeRegistry.Rows);
    }

    // Registry rows are placed before RemoveRegistry rows. Either table may be absent, and a
    // missing table simply contributes no rows.
    foreach (var row in rows)
    {
      if (cancellationToken.IsCancellationRequested)
      {
        // An early return leaves a partial map. BuildRegistryTree discards it because the token
        // reports cancellation.
        return;
      }

      var matches = Regex.Matches(row["Key"].ValueAsString(), @"[^\\]*(\[\\\[\].*\[\\]\])|[^\\]+").Cast<Match>();
      var absoluteKey = TranslateRoot(row["Root"].ValueAsString(), isPreMachineInstallation);
      var node = nodeMap[absoluteKey];

      if (node != null)
      {
        foreach (var match in matches)
        {
          absoluteKey += @"\" + match;

          var nextNode = nodeMap[absoluteKey];

          if (nextNode == null)
          {
            nextNode = new RegistryTreeViewNode();
            nextNode.DisplayValue = match.SafeToString();
            node.AddChildNode(nextNode);
            nodeMap[absoluteKey] = nextNode;
          }

          node = nextNode;
        }

        node.AddItem(new RegistryTreeViewItem(row));
      }
    }

    // The second pass runs after all rows are placed, so ordering and permission flags see each
    // node's full set of children and items.
    foreach (RegistryTreeViewNode node in nodeMap.Values)
    {
      if (cancellationToken.IsCancellationRequested)
      {
        return;
      }

      node.ApplyChildrenOrder();
      node.ApplyItemOrder();

      SetPermissions(node);
    }
  }

  /// <summary>
  /// A node is marked as having permissions when any of its items has an MsiLockPermissionsEx row
  /// with Table "Registry" and LockObject equal to the item's key. The loop stops at the first
  /// match. A missing database or table yields false. A node with no items is left unchanged.
  /// </summary>
  private void SetPermissions(RegistryTreeViewNode node)
  {
    foreach (var nodeItem in node.Items)
    {
      if (node.IsPermissionsApplied)
      {
        return;
      }

      node.IsPermissionsApplied = MsiDatabaseManager.GetDatabase()?.FindTable("MsiLockPermissionsEx")
        ?.FindRows().Where("Table", "Registry").Where("LockObject", nodeItem.RegistryKey).GetSingleResult() != null;
    }
  }

  /// <summary>
  /// Copies visibility for every path in both builds. Expansion is copied only to nodes that still
  /// have children.
  /// </summary>
  private void ExpandFromPreviousBuild(IDictionary<string, RegistryTreeViewNode> newBuild, IDictionary<string, RegistryTreeViewNode> previousBuild)
  {
    if (previousBuild.IsNotEmpty())
    {
      foreach (var item in previousBuild)
      {
        RegistryTreeViewNode previousNode = item.Value;
        RegistryTreeViewNode newNode = newBuild[item.Key];

        if (newNode is not null)
        {
          if (newNode.Children.Count > 0)
          {
            newNode.IsExpanded = previousNode.IsExpanded;
          }

          newNode.IsVisible = previousNode.IsVisible;
        }
      }
    }
  }

  /// <summary>
  /// Keeps the old selection if its path still exists. Otherwise it climbs the old ancestors to the
  /// nearest one that still exists and picks a child of that ancestor at the removed branch's old
  /// index, clamped to the last child, or the ancestor itself if it has no children. Example: old
  /// children A, B, C with B selected and deleted, new children A, C; index 1 selects C.
  /// </summary>
  private RegistryTreeViewNode SelectFromPreviousBuild(IDictionary<string, RegistryTreeViewNode> newBuild, IDictionary<string, RegistryTreeViewNode> previousBuild)
  {
    if (previousBuild.IsNotEmpty())
    {
      var previousSelection = previousBuild.Values.FirstOrDefault(x => x.IsSelected);

      if (previousSelection is not null)
      {
        var newSelection = newBuild[previousSelection.RegistryKey];

        if (newSelection is not null)
        {
          return newSelection;
        }

        RegistryTreeViewNode parentPreviousSelection = (RegistryTreeViewNode)previousSelection.Parent;
        RegistryTreeViewNode parentNewSelection = newBuild[parentPreviousSelection.RegistryKey];

        // The climb ends at the old top node. If no ancestor survives, parentNewSelection stays
        // null and nothing is selected.
        while (parentNewSelection == null && parentPreviousSelection.Parent != null)
        {
          previousSelection = parentPreviousSelection;
          parentPreviousSelection = (RegistryTreeViewNode)previousSelection.Parent;
          parentNewSelection = newBuild[parentPreviousSelection.RegistryKey];
        }

        if (parentNewSelection is not null && parentPreviousSelection is not null)
        {
          if (parentNewSelection.Children.Count == 0)
          {
            return parentNewSelection;
          }

          var previousIndex = parentPreviousSelection.Children.ToList().IndexOf(previousSelection);

          if (previousIndex >= parentNewSelection.Children.Count)
          {
            previousIndex = parentNewSelection.Children.Count - 1;
          }

          return parentNewSelection.Children.ElementAt(previousIndex) as RegistryTreeViewNode;
        }
      }
    }

    return null;
  }

  /// <summary>
  /// A Root of -1 resolves to table entry "2" when the database reports a per-machine installation
  /// and to entry "1" otherwise. Any other value is looked up directly.
  /// </summary>
  private string TranslateRoot(string root, bool isPreMachineInstallation)
  {
    if ("-1".Equals(root))
    {
      if (isPreMachineInstallation)
      {
        return MsiDatabaseConstants.MsiRegRootToRegRoot["2"];
      }
      else
      {
        return MsiDatabaseConstants.MsiRegRootToRegRoot["1"];
      }
    }
    else
    {
      return MsiDatabaseConstants.MsiRegRootToRegRoot[root];
    }
  }

  /// <summary>
  /// Applies the action to the node and then to each parent in turn. It stops at a null parent or
  /// at a parent that is not a RegistryTreeViewNode.
  /// </summary>
  private void WalkTreeUpWithAction(RegistryTreeViewNode node, Action<RegistryTreeViewNode> action)
  {
    var current = node;

    while (current != null)
    {
      action.Invoke(current);
      current = current.Parent as RegistryTreeViewNode;
    }
  }

  [EventListener(Event = typeof(DatabaseOpenedEvent))]
  private void OnDatabaseOpened(DatabaseOpenedEvent appEvent)
  {
    appEvent.ProgressCallback?.SetMessage("Loading Registry Editor");
    // Waits for any queued rebuild first, then builds synchronously on the calling thread with an
    // uncancellable token, so the progress step completes only when the tree is ready.
    if (_registryTreeRebuilder.IsBusy)
    {
      _registryTreeRebuilder.Wait();
    }

    BuildRegistryTree(default);

    appEvent.ProgressCallback?.AddProcessed();
  }

  [EventListener(Event = typeof(DatabaseClosedEvent))]
  private void OnDatabaseClosed()
  {
    // Unlike ClearView, this keeps the selection and the snapshot of the last build.
    _nodeMap.Clear();
    RefreshView();
  }

  [EventListener(Event = typeof(TableAddedEvent))]
  private void OnTableAdded(TableAddedEvent appEvent)
  {
    OnTableModified(appEvent.Table);
  }

  [EventListener(Event = typeof(TableDroppedEvent))]
  private void OnTableDropped(TableDroppedEvent appEvent)
  {
    OnTableModified(appEvent.Table);
  }

  [EventListener(Event = typeof(TableImportedEvent))]
  private void OnTableImported(TableImportedEvent appEvent)
  {
    OnTableModified(appEvent.Table);
  }

  [EventListener(Event = typeof(RowsAddedEvent))]
  private void OnRowsAdded(RowsAddedEvent appEvent)
  {
    OnRowsModified(appEvent.AddedRows);
  }

  [EventListener(Event = typeof(RowsDeletedEvent))]
  private void OnRowsDeleted(RowsDeletedEvent appEvent)
  {
    OnRowsModified(appEvent.DeletedRows);
  }

  [EventListener(Event = typeof(PrimaryKeyModifiedEvent))]
  private void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
  {
    OnRowsModified(new List<MsiDataRow>() { appEvent.AddedRow });
  }

  [EventListener(Event = typeof(RowModifiedEvent))]
  private void OnRowModified(RowModifiedEvent appEvent)
  {
    OnRowsModified(new List<MsiDataRow>() { appEvent.DataObject.Row });
    CreateComponentIfNotExist(appEvent);
  }

  [EventListener(Event = typeof(BulkCellUpdateEvent))]
  private void OnBulkCellUpdateEvent(BulkCellUpdateEvent @event)
  {
    // A changed cell in any of the three tables the tree reads forces a rebuild. The first
    // matching table ends the handler.
    if (@event.ModifiedCells.Any(x => "Registry".Equals(x.TableName) || "RemoveRegistry".Equals(x.TableName)
      || "MsiLockPermissionsEx".Equals(x.TableName)))
    {
      RebuildRegistryTree();
      return;
    }

    // A Property change matters only when it modifies ALLUSERS, which can change how a Root of -1
    // resolves.
    if (@event.ModifiedCells.Any(x => "Property".Equals(x.TableName)))
    {
      var properties = @event.ModifiedCells.Where(x => "Property".Equals(x.TableName));
      var propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
      foreach (var property in properties)
      {
        // Looks up the Property row by its new primary key, so renamed rows are checked under
        // their current name.
        MsiDataRow row = propertyTable.FindRows().Where(property.NewPrimaryKey).GetSingleResult();

        if ("ALLUSERS".Equals(row["Property"].ValueAsString()))
        {
          RebuildRegistryTree();
          return;
        }
      }
    }
  }

  private void OnTableModified(MsiDataTable table)
  {
    // Property is included as a whole, because any change to that table may touch ALLUSERS.
    if ("Registry".Equals(table.TableName) || "RemoveRegistry".Equals(table.TableName) || "Property".Equals(table.TableName)
      || "MsiLockPermissionsEx".Equals(table.TableName))
    {
      RebuildRegistryTree();
    }
  }

  private void OnRowsModified(IEnumerable<MsiDataRow> rows)
  {
    // Table names are taken once and de-duplicated, so mixed batches need only one membership
    // check.
    var tableNames = rows.Select(x => x.Table.TableName).Distinct().ToList();

    if (tableNames.ContainsAtLeastOne("Registry", "RemoveRegistry", "MsiLockPermissionsEx"))
    {
      RebuildRegistryTree();
      return;
    }

    // As with bulk updates, only an ALLUSERS row triggers a rebuild; the first such row stops the
    // loop.
    if (tableNames.ContainsAtLeastOne("Property"))
    {
      foreach (MsiDataRow row in rows)
      {
        if ("ALLUSERS".Equals(row["Property"].ValueAsString()))
        {
          RebuildRegistryTree();
          return;
        }
      }
    }
  }

  [EventListener(Event = typeof(LicenseActivatedEvent))]
  private void UpdateProFields()
  {
    // Raising change notifications makes bindings re-read both headers after license activation.
    OnPropertyChanged(nameof(EditPermissionsHeader));
    OnPropertyChanged(nameof(RemovePermissionsHeader));
  }

  private void CreateComponentIfNotExist(RowModifiedEvent appEvent)
  {
    // This functionality will use the Registry row's KeyPath column when mapping a Component to a Registry row.
    if (DependencyManager.Find<MainApplicationViewModel>().SelectedPage == UIPage.AdvancedEditor && IsViewSelected
      && SelectedRegistry is not null && SelectedItem is not null && appEvent.DataObject.Table.TableName == "Registry"
      && appEvent.DataObject.Column.ColumnName == "Component_")
    {
      var component = MsiDatabaseManager.GetDatabase().FindTable("Component");
      var registryKey = SelectedRegistry.RegistryKey;
      var row = SelectedRegistry.UnderliningRow;
      var found = component.FindRows().Where("Component", appEvent.DataObject.Value).GetSingleResult();
      var oldValueComponentRow = component.FindRows().Where("Component", appEvent.OldValue).GetSingleResult();

      // Create new Component if it doesn't exist already
      if (found is null)
      {
        var newComponentRow = component.CreateRow();
        // The new component's key is made unique within the Component table, starting from the
        // value typed into the cell. It gets a new GUID, TARGETDIR as its directory, the selected
        // registry item's key as its KeyPath, and a link to the main feature.
        var key = MsiDatabaseUtils.GenerateUniqueKey(component, "Component", appEvent.DataObject.Value.SafeToString());

        newComponentRow["ComponentId"].Value = MsiDatabaseUtils.GenerateGuid();
        newComponentRow["Component"].Value = key;
        newComponentRow["Directory_"].Value = BuiltInDirectories.TARGETDIR;
        // Attributes start from the old component's value (0 when there is none) with the registry
        // key path flag set, so other attribute bits carry over.
        newComponentRow["Attributes"].Value = ComponentUtils.SetRegistryKeyPathAttribute(oldValueComponentRow?["Attributes"].Value.ToNullableInt() ?? 0);
        newComponentRow["KeyPath"].Value = registryKey;
        component.AddRow(newComponentRow, null);

        MsiDatabaseUtils.ConnectComponentToMainFeature(key);
      }

      var oldComponent = appEvent.OldValue.SafeToString();

      if (oldComponent.IsNotEmpty())
      {
        // The component previously named in the cell is re-evaluated, so it gets a new key path or
        // is cleaned up once the row no longer points to it.
        ComponentUtils.EvaluateKeyPathOrCleanup(new List<string>() { oldComponent });
      }
    }
  }
}
