namespace SelraTix.Commons;

/// <summary>
/// A plain tree node whose items are of type T.
/// </summary>
public class TreeNode<T> : BaseTreeNode<TreeNode<T>, T>
{
}
