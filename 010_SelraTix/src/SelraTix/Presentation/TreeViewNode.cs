namespace SelraTix.UI.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SelraTix.Presentation;

    /// <summary>
    /// A node of a bound TreeView holding items of type T and child nodes (the MSI editor's directory,
    /// registry and cascade trees derive from it). Children and Items are re-read when their property
    /// change is raised; they keep the order they were added in until ApplyChildrenOrder (by
    /// DisplayValue) or ApplyItemOrder (by OrderItemsBy, when IsItemsSorted) sorts them. It lies in the
    /// namespace its callers import (SelraTix.UI.Common).
    /// </summary>
    public class TreeViewNode<T> : NotifyPropertyChangedSupport
    {
        private readonly List<TreeViewNode<T>> children = new List<TreeViewNode<T>>();
        private readonly List<T> items = new List<T>();
        private TreeViewNode<T> parent;
        private string displayValue;
        private bool isExpanded;
        private bool isSelected;
        private bool isVisible;

        public TreeViewNode<T> Parent => parent;

        public IReadOnlyCollection<TreeViewNode<T>> Children => children.AsReadOnly();

        public IReadOnlyCollection<T> Items => items.AsReadOnly();

        public bool IsRoot { get; set; }

        public virtual string DisplayValue
        {
            get => displayValue;
            set => SetProperty(ref displayValue, value);
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set => SetProperty(ref isExpanded, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public bool IsVisible
        {
            get => isVisible;
            set => SetProperty(ref isVisible, value);
        }

        public long ItemCountInNodeAndChildren => items.Count + children.Sum(child => child.ItemCountInNodeAndChildren);

        public virtual void AddChildNode(TreeViewNode<T> node)
        {
            InsertChildNode(node, children.Count);
        }

        public virtual void InsertChildNode(TreeViewNode<T> node, int index)
        {
            children.Insert(index, node);
            node.parent = this;
        }

        public virtual void RemoveChildNode(TreeViewNode<T> node)
        {
            if (children.Remove(node))
            {
                node.parent = null;
            }
        }

        public virtual void AddItem(T item)
        {
            items.Add(item);
        }

        public virtual void AddItems(IEnumerable<T> itemsToAdd)
        {
            foreach (var item in itemsToAdd)
            {
                AddItem(item);
            }
        }

        public virtual void RemoveItems(IEnumerable<T> itemsToRemove)
        {
            foreach (var item in itemsToRemove.ToList())
            {
                items.Remove(item);
            }
        }

        /// <summary>
        /// Moves the other node's items and child nodes to this node, leaving it empty.
        /// </summary>
        public virtual void MergeWith(TreeViewNode<T> node)
        {
            items.AddRange(node.items);
            node.items.Clear();
            foreach (var child in node.children.ToList())
            {
                node.RemoveChildNode(child);
                AddChildNode(child);
            }
        }

        public void ApplyChildrenOrder()
        {
            var ordered = children.OrderBy(child => child.DisplayValue, StringComparer.OrdinalIgnoreCase).ToList();
            children.Clear();
            children.AddRange(ordered);
        }

        public void ApplyItemOrder()
        {
            if (IsItemsSorted())
            {
                var ordered = items.OrderBy(OrderItemsBy, StringComparer.OrdinalIgnoreCase).ToList();
                items.Clear();
                items.AddRange(ordered);
            }
        }

        public virtual string OrderItemsBy(T item)
        {
            return item?.ToString();
        }

        public virtual bool IsItemsSorted()
        {
            return false;
        }

        /// <summary>
        /// This node followed by all its descendants, depth first.
        /// </summary>
        public IReadOnlyCollection<TreeViewNode<T>> GetFlat()
        {
            var result = new List<TreeViewNode<T>>();
            WalkTreeDownWithAction(node => result.Add(node));
            return result.AsReadOnly();
        }

        /// <summary>
        /// Applies the action to this node and then to every descendant, parents before children.
        /// </summary>
        public void WalkTreeDownWithAction(Action<TreeViewNode<T>> action)
        {
            var stack = new Stack<TreeViewNode<T>>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                action(node);
                for (var i = node.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(node.children[i]);
                }
            }
        }

        /// <summary>
        /// Applies the action to this node and then to each ancestor up to the root.
        /// </summary>
        public void WalkTreeUpWithAction(Action<TreeViewNode<T>> action)
        {
            for (var node = this; node != null; node = node.parent)
            {
                action(node);
            }
        }
    }
}
