using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelraTix.Commons;

/// <summary>
/// A tree node holding items and child nodes. TNode is the concrete node type, so Parent and
/// Children are typed as that.
/// </summary>
public abstract class BaseTreeNode<TNode, TItem> where TNode : BaseTreeNode<TNode, TItem>
{
    private readonly List<TNode> _children = new List<TNode>();
    private readonly List<TItem> _items = new List<TItem>();
    private readonly ReadOnlyCollection<TNode> _readOnlyChildren;
    private readonly ReadOnlyCollection<TItem> _readOnlyItems;

    protected BaseTreeNode()
    {
        _readOnlyChildren = _children.AsReadOnly();
        _readOnlyItems = _items.AsReadOnly();
    }

    /// <summary>
    /// Null for a root.
    /// </summary>
    public TNode Parent { get; private set; }

    public IReadOnlyCollection<TNode> Children => _readOnlyChildren;

    public IReadOnlyCollection<TItem> Items => _readOnlyItems;

    /// <summary>
    /// Appends the node and makes this its parent.
    /// </summary>
    public virtual void AddChildNode(TNode node)
    {
        _children.Add(node);
        node.Parent = (TNode)this;
    }

    public virtual void AddItem(TItem item)
    {
        _items.Add(item);
    }

    /// <summary>
    /// Appends the items directly, without calling AddItem for each.
    /// </summary>
    public virtual void AddItems(IEnumerable<TItem> items)
    {
        _items.AddRange(items);
    }

    /// <summary>
    /// Applies the action to this node and every node below it, depth first, each parent before
    /// its children and children in the order they were added.
    /// </summary>
    public void WalkTreeDownWithAction(Action<TNode> action)
    {
        var stack = new Stack<TNode>();
        stack.Push((TNode)this);

        while (stack.Any())
        {
            var node = stack.Pop();
            action(node);

            // Pushed in reverse so that the first child is visited first.
            foreach (var child in node._children.AsEnumerable().Reverse())
            {
                stack.Push(child);
            }
        }
    }
}
