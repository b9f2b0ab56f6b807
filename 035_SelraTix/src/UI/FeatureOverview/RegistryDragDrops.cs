/*
 * Handles moving registry entries between components, in the same way as the file providers. A
 * registry node can go onto a component node or onto a component's "Registries" item. A whole
 * "Registries" item can go onto another component. Each case sets the entry's ComponentFK to the
 * target component's name. The bulk move runs in a progress dialog and suppresses application
 * events while it reassigns every child, then publishes one BulkCellUpdateEvent listing each
 * changed Component_ cell.
 */
using System.Linq;
using System.Threading.Tasks;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Events;
using SelraTix.Presentation;

namespace SelraTix.UI.FeatureOverview
{
    public class RegistriesInComponentDropProvider : BaseFeatureOverviewNodeDropProvider
    {
        public override bool DoValidate(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            return source is FeatureOverviewComponentItemNode
                   {
                       Name: "Registries"
                   }
                   && target is FeatureOverviewComponentNode;
        }

        public override async Task DoDrop(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            var dialog = new WorkerWithProgressDialog();
            await dialog.ExecuteAction(() =>
            {
                var @event = new BulkCellUpdateEvent();
                try
                {
                    // Suppression stops per-entry events. The finally block restores events and
                    // publishes the collected changes even if a cast or assignment throws, so
                    // listeners refresh once.
                    DependencyManager.Find<ApplicationEventManager>().SuppressForAllThreads<ApplicationEvent>();
                    var targetNode = target as FeatureOverviewComponentNode;
                    var sourceNode = source as FeatureOverviewComponentItemNode;
                    foreach (var node in sourceNode.Children)
                    {
                        var registryNode = node as FeatureOverviewRegistryNode;
                        // The row's primary key is passed as both the old and the new key because
                        // only Component_ changes.
                        var modifiedCell = new CellModifiedInfo(registryNode.Row.Table.TableName, registryNode.Row.PrimaryKey, registryNode.Row.PrimaryKey, "Component_", targetNode.ComponentName);
                        registryNode.ComponentFK = targetNode.ComponentName;
                        @event.ModifiedCells.Add(modifiedCell);
                    }
                }
                finally
                {
                    DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(@event);
                }
            });
        }
    }

    public class RegistryInRegistriesDropProvider : BaseFeatureOverviewNodeDropProvider
    {
        public override bool DoValidate(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            return source is FeatureOverviewRegistryNode
                   && target is FeatureOverviewComponentItemNode
                   {
                       Name: "Registries"
                   };
        }

        public override async Task DoDrop(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            var sourceNode = source as FeatureOverviewRegistryNode;
            // When the drop lands on the "Registries" item, the owning component is that item's
            // parent.
            var targetNode = target.Parent as FeatureOverviewComponentNode;
            sourceNode.ComponentFK = targetNode.ComponentName;
            await CompletedTask;
        }
    }

    public class RegistryInComponentDropProvider : BaseFeatureOverviewNodeDropProvider
    {
        public override bool DoValidate(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            return source is FeatureOverviewRegistryNode
                   && target is FeatureOverviewComponentNode
                   && !target.Children.AsEnumerable().Contains(source.Parent);
        }

        public override async Task DoDrop(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            var sourceNode = source as FeatureOverviewRegistryNode;
            var targetNode = target as FeatureOverviewComponentNode;
            sourceNode.ComponentFK = targetNode.ComponentName;
            await CompletedTask;
        }
    }
}
