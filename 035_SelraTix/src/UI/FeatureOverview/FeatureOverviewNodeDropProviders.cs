/*
 * Drag-and-drop rules for the feature overview tree, where DoValidate decides whether a dragged
 * node may land on a target and DoDrop applies the move. The Registries and Files providers move
 * every row under one folder node to the component that owns the target folder by rewriting
 * Component_. They do this inside a progress worker, with application events suppressed during the
 * loop and one bulk cell-update event published at the end. The two feature providers reparent a
 * feature by writing its Feature_Parent, either clearing it or setting it to the target's key.
 */
using System.Threading.Tasks;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Events;
using SelraTix.Presentation;

namespace SelraTix.UI.FeatureOverview 
{
    /// <summary>
    /// Rekisterit siirtyvät Rekisteri-kansioon
    /// </summary>
    public class RegistriesInRegistriesDropProvider : BaseFeatureOverviewNodeDropProvider
    {
        /// <inheritdoc/>
        public override bool DoValidate(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            // Matching is done by folder Name, so only a "Registries" folder dropped onto another
            // "Registries" folder is accepted.
            if (source is FeatureOverviewComponentItemNode sourceNode && sourceNode.Name == "Registries")
            {
                if (target is FeatureOverviewComponentItemNode targetNode)
                {
                    return targetNode.Name == "Registries";
                }
            }
            return false;
        }

        /// <inheritdoc/>
        public override async Task DoDrop(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            var worker = new WorkerWithProgressDialog();
            await worker.ExecuteAction(() => 
            {
                BulkCellUpdateEvent updateEvent = new BulkCellUpdateEvent();

                try
                {
                    // Suppression stops each row change from raising its own event, and the
                    // finally block unsuppresses before publishing the collected bulk event.
                    // Listeners therefore get a single event even if the loop stops partway, and
                    // it lists the cells recorded up to that point.
                    DependencyManager.Find<ApplicationEventManager>().SuppressForAllThreads<ApplicationEvent>();

                    // The target folder's parent is the component node that receives the moved
                    // rows.
                    var componentNode = target.Parent as FeatureOverviewComponentNode;

                    foreach (FeatureOverviewRegistryNode node in (source as FeatureOverviewComponentItemNode).Children)
                    {
                        // Each change is recorded with the table name, the unchanged primary key
                        // given twice, the column Component_, and the new component name, before
                        // the row itself is updated.
                        updateEvent.ModifiedCells.Add(new CellModifiedInfo(node.Row.Table.TableName, node.Row.PrimaryKey, node.Row.PrimaryKey, "Component_", componentNode.ComponentName));
                        node.ComponentFK = componentNode.ComponentName;                        
                    }
                }
                finally
                {
                    DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(updateEvent);
                }
            });
        }        
    }

    /// <summary>
    /// Tiedostot siirtyvät Tiedostot-kansioon
    /// </summary>
    public class FilesInFilesDropProvider : BaseFeatureOverviewNodeDropProvider
    {
        /// <inheritdoc/>
        public override bool DoValidate(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            // Only a "Files" folder dropped onto another "Files" folder is accepted, matched by
            // Name.
            if (source is FeatureOverviewComponentItemNode sourceNode && sourceNode.Name == "Files")
            {
                if (target is FeatureOverviewComponentItemNode targetNode)
                {
                    return targetNode.Name == "Files";
                }
            }
            return false;
        }

        /// <inheritdoc/>
        public override async Task DoDrop(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            var worker = new WorkerWithProgressDialog();
            await worker.ExecuteAction(() =>
            {
                BulkCellUpdateEvent updateEvent = new BulkCellUpdateEvent();

                try
                {
                    // Suppression is paired with the finally block, which unsuppresses and
                    // publishes one bulk event for all the recorded file cells.
                    DependencyManager.Find<ApplicationEventManager>().SuppressForAllThreads<ApplicationEvent>();

                    var componentNode = target.Parent as FeatureOverviewComponentNode;

                    foreach (FeatureOverviewFileNode node in (source as FeatureOverviewComponentItemNode).Children)
                    {
                        // The change is recorded before ComponentFk is set, so a row that fails to
                        // update has already been listed in the event.
                        updateEvent.ModifiedCells.Add(new CellModifiedInfo(node.Row.Table.TableName, node.Row.PrimaryKey, node.Row.PrimaryKey, "Component_", componentNode.ComponentName));
                        node.ComponentFk = componentNode.ComponentName;
                    }
                }
                finally
                {
                    DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(updateEvent);
                }
            });
        }
    }
    

    /// <summary>
    /// Pudotustoiminto, joka siirtää ominaisuuden juureen ilman vanhempaa ominaisuutta
    /// </summary>
    public class FeatureInRootDropProvider : BaseFeatureOverviewNodeDropProvider
    {
        /// <inheritdoc/>
        public override bool DoValidate(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            // A drop with no target node moves the feature to the root.
            return source is FeatureOverviewFeatureNode && target == null;
        }

        /// <inheritdoc />
        public override async Task DoDrop(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            (source as FeatureOverviewFeatureNode).FeatureParent = null;
            
            // Awaits the base class's CompletedTask, since clearing Feature_Parent runs
            // synchronously.
            await CompletedTask;
        }
    }

    /// <summary>
    /// Pudotus, joka siirtää ominaisuuden toisen ominaisuuden alle.
    /// </summary>
    public class FeatureInFeatureDropProvider : BaseFeatureOverviewNodeDropProvider
    {
        /// <inheritdoc/>
        public override bool DoValidate(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            // Any feature may be dropped onto any feature node, and DoDrop makes the target's key
            // the new parent.
            return source is FeatureOverviewFeatureNode && target is FeatureOverviewFeatureNode;
        }

        /// <inheritdoc />
        public override async Task DoDrop(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            (source as FeatureOverviewFeatureNode).FeatureParent = (target as FeatureOverviewFeatureNode).FeatureName;

            await CompletedTask;
        }        
    }
}
