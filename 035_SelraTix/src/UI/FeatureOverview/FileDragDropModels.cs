/*
 * Handles drag and drop between feature overview tree nodes. Drop first calls Validate, then
 * passes both nodes, cast to FeatureOverviewNode, to the subclass DoDrop. Validate applies shared
 * rejections before asking the subclass DoValidate. The component-to-feature provider moves a
 * component by rewriting its FeatureComponents row.
 */
using System.Threading.Tasks;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Presentation;

namespace SelraTix.UI.FeatureOverview
{
    public abstract class BaseFeatureOverviewNodeDropProvider : IFeatureOverviewDropProvider
    {
        /// <summary>
        /// An already-completed task that synchronous DoDrop overrides await, so they keep the
        /// async signature.
        /// </summary>
        protected static readonly Task CompletedTask = Task.FromResult(0);

        public async Task Drop(object source, object target)
        {
            if (!Validate(source, target))
            {
                return;
            }

            await DoDrop(source as FeatureOverviewNode, target as FeatureOverviewNode);
        }

        public abstract bool DoValidate(FeatureOverviewNode source, FeatureOverviewNode target);

        public bool Validate(object source, object target)
        {
            var targetNode = target as FeatureOverviewNode;
            // Rejects a drop when the source is not a node or is an error node. It also rejects
            // dropping a node on itself, on its current parent, or into its own subtree.
            if (!(source is FeatureOverviewNode sourceNode) || sourceNode is FeatureOverviewErrorNode || sourceNode is FeatureOverviewErrorNode || sourceNode == targetNode || sourceNode.Parent == targetNode || IsTargetChildNode(sourceNode, targetNode))
            {
                return false;
            }

            return DoValidate(sourceNode, targetNode);
        }

        private bool IsTargetChildNode(FeatureOverviewNode movedNode, FeatureOverviewNode targetNode)
        {
            var isChild = false;
            // Walks the moved node's subtree and sets the flag if any visited node is the target.
            movedNode.WalkTreeDownWithAction(node => isChild |= targetNode == node);
            return isChild;
        }

        public abstract Task DoDrop(FeatureOverviewNode source, FeatureOverviewNode target);
    }

    public class ComponentInFeatureDropProvider : BaseFeatureOverviewNodeDropProvider
    {
        public override bool DoValidate(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            return source is FeatureOverviewComponentNode && target is FeatureOverviewFeatureNode;
        }

        public override async Task DoDrop(FeatureOverviewNode source, FeatureOverviewNode target)
        {
            var component = (source as FeatureOverviewComponentNode).ComponentName;
            // Finds the component's FeatureComponents row with GetSingleResult and overwrites its
            // Feature_ cell with the target feature's name.
            MsiDatabaseManager.GetDatabase().FindTable("FeatureComponents").FindRows().Where("Component_", component).GetSingleResult()["Feature_"].Value = (target as FeatureOverviewFeatureNode).FeatureName;
            await CompletedTask;
        }
    }
}
