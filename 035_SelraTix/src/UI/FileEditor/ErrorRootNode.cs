/*
 * Root node over an <Error> entry; IsErrorOrRecursiveNode flags it, and tree drag-over refuses it
 * as source or target.
 */
using SelraTix.Database.Config;

namespace SelraTix.UI.FileEditor
{
    public class ErrorRootNode : DirectoryTreeNode
    {
        public ErrorRootNode()
                : base(new PredefinedDirectory("<Error>", null, "<Error>"))
        {
            IsRoot = true;
        }
    }
}
