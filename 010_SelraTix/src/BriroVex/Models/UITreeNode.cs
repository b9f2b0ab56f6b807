using System;
using System.Collections.Generic;
using SelraTix.Presentation;
using System.Linq;

namespace BriroVex.Models
{
    /// <summary>
    /// UI tree node
    /// </summary>
    /// <typeparam name="N"></typeparam>
    /// <typeparam name="I"></typeparam>
    public class UITreeNode<N, I>
                :   NotifyPropertyChangedSupport, IDisposable where N : UITreeNode<N,I>
    {
        /// <summary>
        /// Parent
        /// </summary>
        private N parent;

        /// <summary>
        /// Children
        /// </summary>
        private List<N> children;

        /// <summary>
        /// Items
        /// </summary>
        private List<I> items;

        /// <summary>
        /// Is root
        /// </summary>
        private bool isRoot;

        /// <summary>
        /// Item count in node
        /// </summary>
        private long itemCountInNode;

        /// <summary>
        /// Item count in node and children
        /// </summary>
        private long itemCountInNodeAndChildren;

        /// <summary>
        /// Constructor
        /// </summary>
        public UITreeNode()
        {
            children = new List<N>();
            items = new List<I>();
            itemCountInNode = 0;
            itemCountInNodeAndChildren = 0;
        }

        /// <summary>
        /// Parent
        /// </summary>
        public N Parent => parent;

        /// <summary>
        /// Children
        /// </summary>
        public IReadOnlyCollection<N> Children => children.AsReadOnly();

        /// <summary>
        /// Items
        /// </summary>
        public IReadOnlyCollection<I> Items => items.AsReadOnly();

        /// <summary>
        /// Is root
        /// </summary>
        public bool IsRoot
        {
            get => isRoot;

            set => isRoot = value;
        }

        /// <summary>
        /// Item count in node
        /// </summary>
        public long ItemCountInNode => itemCountInNode;

        /// <summary>
        /// Item count in node and children
        /// </summary>
        public long ItemCountInNodeAndChildren => itemCountInNodeAndChildren;

        /// <summary>
        /// Add child node
        /// </summary>
        /// <param name="node"></param>
        public virtual void AddChildNode(N node)
        {
            children.Add(node);
            // The parent is set before the walk upward, though the walk starts at this node, not
            // the child.
            node.SetParent((N)this);
            WalkTreeUpWithAction(
                (n) =>
                {
                    // Adding a child adds the items of its whole subtree to the total of this
                    // node and every ancestor; their own counts hold only their direct items.
                    n.itemCountInNodeAndChildren += node.itemCountInNodeAndChildren;
                }
            );
        }

        /// <summary>
        /// Add child nodes
        /// </summary>
        /// <param name="nodes"></param>
        public virtual void AddChildNodes(IEnumerable<N> nodes)
        {
            foreach (var node in nodes)
            {
                AddChildNode(node);
            }
        }

        /// <summary>
        /// Remove child nodes
        /// </summary>
        /// <param name="nodes"></param>
        public virtual void RemoveChildNodes(IEnumerable<N> nodes)
        {
            foreach (var node in nodes)
            {
                RemoveChildNode(node);
            }
        }

        /// <summary>
        /// Remove child node
        /// </summary>
        /// <param name="node"></param>
        public virtual void RemoveChildNode(N node)
        {
            // Counts are reduced only when the node was actually a child, so removing an unknown
            // or duplicate node leaves the totals unchanged.
            if (children.Remove(node))
            {
                node.SetParent(null);
                WalkTreeUpWithAction(
                    n => {
                        // The removed node's subtree total is subtracted, matching what
                        // AddChildNode added for it.
                        n.itemCountInNodeAndChildren -= node.itemCountInNodeAndChildren;
                    }
                );
            }
        }

        /// <summary>
        /// Set parent
        /// </summary>
        /// <param name="node"></param>
        public virtual void SetParent(N node)
        {
            parent = node;
        }

        /// <summary>
        /// Add item
        /// </summary>
        /// <param name="item"></param>
        public virtual void AddItem(I item)
        {
            items.Add(item);
            itemCountInNode++;
            WalkTreeUpWithAction(
                node => {
                    // Each added item raises the total by one in this node and in every
                    // ancestor; only this node's own count grows.
                    node.itemCountInNodeAndChildren++;
                }
            );
        }

        /// <summary>
        /// Add items
        /// </summary>
        /// <param name="items"></param>
        public virtual void AddItems(IEnumerable<I> items)
        {
            foreach (var item in items)
            {
                AddItem(item);
            }
        }

        /// <summary>
        /// Get flat
        /// </summary>
        /// <returns></returns>
        public IReadOnlyCollection<N> GetFlat()
        {
            // The result includes this node itself, first, followed by every descendant.
            var result = new List<N>();
            WalkTreeDownWithAction(
                node => {
                    result.Add(node);
                }
            );

            return result.AsReadOnly();
        }

        /// <summary>
        /// Walk tree downwards, without callbacks
        /// </summary>
        public void WalkTreeDownWithAction(Action<N> action)
        {
            var stack = new Stack<N>();
            // The cast holds because N is constrained to derive from this node type.
            stack.Push((N)this);
            while (stack.Any())
            {
                var node = stack.Pop();
                action(node);
                // Children are pushed in reverse so they pop in list order, giving a depth-first
                // pre-order walk where each parent comes before its children.
                foreach (var child in node.Children.Reverse())
                {
                    stack.Push(child);
                }
            }
        }

        /// <summary>
        /// walk tree upwards, without callbacks
        /// </summary>
        public void WalkTreeUpWithAction(Action<N> action)
        {
            var stack = new Stack<N>();
            stack.Push((N)this);

            while (stack.Any())
            {
                // The stack never holds more than one node here, so this steps from the node up
                // through each ancestor in turn.
                var node = stack.Pop();
                action(node);

                // The walk stops at the first node whose Parent is null, which need not be a node
                // marked as root.
                if (node.Parent != null)
                {
                    stack.Push(node.Parent);
                }
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public virtual void Dispose()
        {
            // Lists are cleared and then dropped, so any use of the node after Dispose fails on
            // the null lists.
            items.Clear();
            children.Clear();
            // Only the parent link is cleared; the parent's children list and counts are left
            // unchanged.
            parent = null;

            items = null;
            children = null;
        }
    }
}
