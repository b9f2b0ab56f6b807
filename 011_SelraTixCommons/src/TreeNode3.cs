namespace SelraTix.Commons;

/// <summary>
/// Base of nodes written against the name TreeNode3; it is BaseTreeNode under another name.
/// </summary>
public abstract class TreeNode3<TNode, TItem> : BaseTreeNode<TNode, TItem> where TNode : TreeNode3<TNode, TItem>
{
}
