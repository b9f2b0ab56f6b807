/*
 * Handles moving files between components in the feature overview tree. A single file node can be
 * dropped on a component node or on a component's "Files" item. A whole "Files" item can be
 * dropped on another component. Each case reassigns the file's component reference through
 * ComponentFk. The bulk case runs in a progress dialog with application events suppressed, then
 * reports every change at once as one BulkCellUpdateEvent.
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
    public class FileInComponentDropProvider : BaseFeatureOverviewNodeDropProvider
    {
        public override bool DoValidate(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            return source is FeatureOverviewFileNode
                   && target is FeatureOverviewComponentNode
                   && !target.Children.AsEnumerable().Contains(source.Parent);
        }

        public override async Task DoDrop(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            var fileNode = source as FeatureOverviewFileNode;
            var componentNode = target as FeatureOverviewComponentNode;
            fileNode.ComponentFk = componentNode.ComponentName;
            await CompletedTask;
        }
    }

    public class FilesInComponentDropProvider : BaseFeatureOverviewNodeDropProvider
    {
        public override bool DoValidate(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            return source is FeatureOverviewComponentItemNode componentItemNode
                   && componentItemNode.Name == "Files"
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
                    // Suppressing events keeps each per-file change from raising its own event.
                    // The finally block restores events and publishes the collected changes even
                    // if the loop throws partway.
                    DependencyManager.Find<ApplicationEventManager>().SuppressForAllThreads<ApplicationEvent>();
                    var componentNode = target as FeatureOverviewComponentNode;
                    var sourceNode = source as FeatureOverviewComponentItemNode;
                    foreach (var node in sourceNode.Children)
                    {
                        var fileNode = node as FeatureOverviewFileNode;
                        // Records the Component_ cell change with the row's primary key as both
                        // the old and the new key, because only the foreign key changes.
                        var modifiedCell = new CellModifiedInfo(fileNode.Row.Table.TableName, fileNode.Row.PrimaryKey, fileNode.Row.PrimaryKey, "Component_", componentNode.ComponentName);
                        fileNode.ComponentFk = componentNode.ComponentName;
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

    public class FileInFilesDropProvider : BaseFeatureOverviewNodeDropProvider
    {
        public override bool DoValidate(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            return source is FeatureOverviewFileNode
                   && target is FeatureOverviewComponentItemNode
                   {
                       Name: "Files"
                   };
        }

        public override async Task DoDrop(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            var fileNode = source as FeatureOverviewFileNode;
            // The target here is a "Files" item, so its parent supplies the component name.
            var componentNode = target.Parent as FeatureOverviewComponentNode;
            fileNode.ComponentFk = componentNode.ComponentName;
            await CompletedTask;
        }
    }
}
