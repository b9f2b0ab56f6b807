using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Presentation;

namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// The feature overview: features (nested by Feature_Parent), their components (FeatureComponents)
    /// and, grouped under each component, its files, registry entries, shortcuts, INI files and
    /// environment variables. The tree is built again from the open database on every change of
    /// those tables; dropping a node moves rows between features and components through the registered
    /// drop providers.
    /// </summary>
    public class FeatureOverviewViewModel : NotifyPropertyChangedSupport, IDropTarget
    {
        private static readonly IReadOnlyCollection<string> OverviewTables = new List<string>
        {
            "Feature", "FeatureComponents", "Component", "File", "Registry", "Shortcut", "IniFile", "Environment"
        }.AsReadOnly();

        public ObservableList<FeatureOverviewNode> Nodes { get; } = new ObservableList<FeatureOverviewNode>();

        /// <summary>
        /// The drop providers the application registered.
        /// </summary>
        private static IEnumerable<IFeatureOverviewDropProvider> DropProviders => DependencyManager.FindAll<IFeatureOverviewDropProvider>();

        [EventListener(Event = typeof(DatabaseOpenedEvent))]
        [EventListener(Event = typeof(DatabaseClosedEvent))]
        [EventListener(Event = typeof(DatabaseRefreshedEvent))]
        [EventListener(Event = typeof(TransformCreatedEvent))]
        [EventListener(Event = typeof(TransformAppliedEvent))]
        [EventListener(Event = typeof(TransformRemovedEvent))]
        [EventListener(Event = typeof(MergeModuleAppliedEvent))]
        [EventListener(Event = typeof(DirectoriesAndFilesModifiedEvent))]
        [EventListener(Event = typeof(BulkCellUpdateEvent))]
        [EventListener(Event = typeof(TableAddedEvent))]
        [EventListener(Event = typeof(TableImportedEvent))]
        [EventListener(Event = typeof(TableDroppedEvent))]
        public void RefreshTree()
        {
            var expandedIds = new HashSet<string>();
            foreach (var root in Nodes)
            {
                root.WalkTreeDownWithAction(node =>
                {
                    if (node.IsExpanded)
                    {
                        expandedIds.Add(node.Id);
                    }
                });
            }

            var roots = BuildTree();
            foreach (var root in roots)
            {
                root.WalkTreeDownWithAction(node => node.IsExpanded = expandedIds.Contains(node.Id));
            }

            new Action(() => Nodes.Reset(roots)).RunOnUIThread();
        }

        [EventListener(Event = typeof(RowsAddedEvent))]
        public void OnRowsAdded(RowsAddedEvent appEvent)
        {
            RefreshTreeIfAffected(appEvent.AddedRows.Select(row => row.Table.TableName));
        }

        [EventListener(Event = typeof(RowsDeletedEvent))]
        public void OnRowsDeleted(RowsDeletedEvent appEvent)
        {
            RefreshTreeIfAffected(appEvent.DeletedRows.Select(row => row.Table.TableName));
        }

        [EventListener(Event = typeof(PrimaryKeyModifiedEvent))]
        public void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
        {
            RefreshTreeIfAffected(new[] { appEvent.AddedRow.Table.TableName });
        }

        [EventListener(Event = typeof(RowModifiedEvent))]
        public void OnRowModified(RowModifiedEvent appEvent)
        {
            RefreshTreeIfAffected(new[] { appEvent.DataObject.Table.TableName });
        }

        public void DragOver(IDropInfo dropInfo)
        {
            if (DropProviders.Any(provider => provider.Validate(dropInfo.Data, dropInfo.TargetItem)))
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = dropInfo.Data is DataObject ? DragDropEffects.Copy : DragDropEffects.Move;
            }
        }

        public async void Drop(IDropInfo dropInfo)
        {
            var provider = DropProviders.FirstOrDefault(p => p.Validate(dropInfo.Data, dropInfo.TargetItem));
            if (provider != null)
            {
                await provider.Drop(dropInfo.Data, dropInfo.TargetItem);
            }
        }

        private void RefreshTreeIfAffected(IEnumerable<string> tableNames)
        {
            if (tableNames.Any(OverviewTables.Contains))
            {
                RefreshTree();
            }
        }

        private static List<FeatureOverviewNode> BuildTree()
        {
            var database = MsiDatabaseManager.GetDatabase();
            var roots = new List<FeatureOverviewNode>();
            var featureTable = database?.FindTable("Feature");
            if (featureTable == null)
            {
                return roots;
            }

            var features = featureTable.Rows.ToDictionary(row => row["Feature"].ValueAsString(), row => new FeatureOverviewFeatureNode(row));
            foreach (var feature in features.Values)
            {
                var parentName = feature.FeatureParent;
                if (parentName.IsNotEmpty() && parentName != feature.FeatureName && features.TryGetValue(parentName, out var parent))
                {
                    parent.AddChildNode(feature);
                }
                else
                {
                    roots.Add(feature);
                }
            }

            var components = database.FindTable("Component")?.Rows.ToDictionary(row => row["Component"].ValueAsString()) ?? new Dictionary<string, MsiDataRow>();
            var files = RowsByComponent(database, "File");
            var registries = RowsByComponent(database, "Registry");
            var shortcuts = RowsByComponent(database, "Shortcut");
            var iniFiles = RowsByComponent(database, "IniFile");
            var environment = RowsByComponent(database, "Environment");

            foreach (var featureComponent in database.FindTable("FeatureComponents")?.Rows ?? new List<MsiDataRow>())
            {
                if (!features.TryGetValue(featureComponent["Feature_"].ValueAsString(), out var feature))
                {
                    continue;
                }

                var componentName = featureComponent["Component_"].ValueAsString();
                if (!components.TryGetValue(componentName, out var componentRow))
                {
                    feature.AddChildNode(new FeatureOverviewErrorNode("Component does not exist (" + componentName + ")"));
                    continue;
                }

                var component = new FeatureOverviewComponentNode(componentRow);
                AddItemGroup(component, "Files", files[componentName].Select(row => new FeatureOverviewFileNode(row)));
                AddItemGroup(component, "Registries", registries[componentName].Select(row => new FeatureOverviewRegistryNode(row)));
                AddItemGroup(component, "Shortcuts", shortcuts[componentName].Select(row => new FeatureOverviewShortcutNode(row)));
                AddItemGroup(component, "INI Files", iniFiles[componentName]
                    .GroupBy(row => row["FileName"].ValueAsString() + "|" + row["DirProperty"].ValueAsString())
                    .Select(rows => new FeatureOverviewIniFileNode(rows.ToList())));
                AddItemGroup(component, "Environment Variables", environment[componentName].Select(row => new FeatureOverviewEnvVarNode(row)));
                feature.AddChildNode(component);
            }

            var comparer = Comparer<FeatureOverviewNode>.Create((n1, n2) => string.Compare(n1.Name, n2.Name, System.StringComparison.CurrentCulture));
            roots.Sort(comparer);
            return roots;
        }

        private static ILookup<string, MsiDataRow> RowsByComponent(MsiDatabase database, string tableName)
        {
            return (database.FindTable(tableName)?.Rows ?? new List<MsiDataRow>()).ToLookup(row => row["Component_"].ValueAsString());
        }

        private static void AddItemGroup(FeatureOverviewComponentNode component, string name, IEnumerable<FeatureOverviewNode> items)
        {
            var nodes = items.ToList();
            if (nodes.IsEmpty())
            {
                return;
            }

            var group = new FeatureOverviewComponentItemNode(name);
            component.AddChildNode(group);
            foreach (var node in nodes)
            {
                group.AddChildNode(node);
            }
        }
    }
}
