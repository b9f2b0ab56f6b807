/*
 * Root node over a <Recursive> entry; IsErrorOrRecursiveNode flags it, and tree drag-over refuses
 * it as source or target.
 */
using SelraTix.Database.Config;

namespace SelraTix.UI.FileEditor
{
    public class RecursiveConnectedNode : DirectoryTreeNode
    {
        public RecursiveConnectedNode()
                : base(new PredefinedDirectory("<Recursive>", null, "<Recursive>"))
        {
            IsRoot = true;
        }
    }
}
