/*
 * Handles files dropped from outside the tree onto a component node or onto its "Files" item.
 * Validate accepts only a DataObject source with one of those targets. Drop reads the FileDrop
 * path list and passes it, with the component's directory and name, to the shared
 * add-directories-and-files action.
 */
using System.Threading.Tasks;
using System.Windows;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.UI.Common;

namespace SelraTix.UI.FeatureOverview
{
    public class FilePathsDropProvider : IFeatureOverviewDropProvider
    {
        protected static readonly Task CompletedTask = Task.FromResult(0);

        public async Task Drop(object source, object target)
        {
            if (!Validate(source, target))
            {
                return;
            }
            var dataObject = source as DataObject;
            var node = GetComponentNodeFromTarget(target);
            var paths = dataObject.GetData(DataFormats.FileDrop) as string[];
            // Data without a FileDrop path list ends the drop without any change.
            if (paths == null)
            {
                return;
            }
            await DependencyManager.Find<CommonViewModelActions>().AddDirectoriesAndFiles(paths, node.DirectoryFk, node.ComponentName);
        }

        public bool Validate(object source, object target)
        {
            if (!(source is DataObject))
            {
                return false;
            }
            if (target is FeatureOverviewComponentNode)
            {
                return true;
            }
            return target is FeatureOverviewComponentItemNode { Name: "Files" };
        }

        private FeatureOverviewComponentNode GetComponentNodeFromTarget(object target)
        {
            // A "Files" item target is mapped to its parent component node.
            return target is FeatureOverviewComponentNode ? (target as FeatureOverviewComponentNode) : (target as FeatureOverviewComponentItemNode).Parent as FeatureOverviewComponentNode;
        }
    }
}
