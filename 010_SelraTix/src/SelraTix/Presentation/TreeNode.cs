using SelraTix.Commons;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Presentation {
    /// <summary>
    /// N must be the deriving class itself, because this is cast to N when linking parents and
    /// walking the tree.
    /// </summary>
    public class TreeNode<N, I> : NotifyDataErrorInfoSupport2, IDisposable where N : TreeNode<N, I> {

        private N parent;
        private List<N> children;
        private List<I> items;

        private bool isRoot;
        private long itemCountInNode;
        private long itemCountInNodeAndChildren;

        public TreeNode() {
            children = new List<N>();
            items = new List<I>();

            itemCountInNode = 0;
            itemCountInNodeAndChildren = 0;
        }

        public N Parent => parent;

        public IReadOnlyCollection<N> Children => children.AsReadOnly();

        public IReadOnlyCollection<I> Items => items.AsReadOnly();

        public bool IsRoot {
            get { return isRoot; }
            set { isRoot = value; }
        }

        public long ItemCountInNode => itemCountInNode;

        public long ItemCountInNodeAndChildren => itemCountInNodeAndChildren;

        public virtual void AddChildNode(N node) {
            children.Add(node);
            node.SetParent((N)this);

            // The child's subtree total is added to every ancestor including this one; their own
            // item counts stay, as ItemCountInNode holds only a node's direct items.
            WalkTreeUpWithAction(n => { n.itemCountInNodeAndChildren += node.itemCountInNodeAndChildren; });
        }

        public virtual void AddChildNodes(IEnumerable<N> nodes) {
            foreach (var node in nodes) {
                AddChildNode(node);
            }
        }

        public virtual void RemoveChildNodes(IEnumerable<N> nodes) {
            foreach (var node in nodes) {
                RemoveChildNode(node);
            }
        }

        public virtual void RemoveChildNode(N node) {
            // Nodes that are not children of this node are ignored. Otherwise their subtree total
            // is taken off this node and every ancestor; for example, removing a child holding 3
            // items lowers each of those totals by 3.
            if (children.Remove(node)) {
                node.SetParent(null);

                WalkTreeUpWithAction(n => { n.itemCountInNodeAndChildren -= node.itemCountInNodeAndChildren; });
            }
        }

        public virtual void AddItem(I item) {
            items.Add(item);
            // For a node under parent P, adding one item raises this node's direct count by 1 and
            // the totals of this node, P and each higher ancestor by 1.
            itemCountInNode++;

            WalkTreeUpWithAction(n => { n.itemCountInNodeAndChildren++; });
        }

        public virtual void AddItems(IEnumerable<I> items) {
            items.ForEach(x => AddItem(x));
        }

        public IReadOnlyCollection<N> GetFlat() {
            var result = new List<N>();
            
            WalkTreeDownWithAction(node => { result.Add(node); });

            return result.AsReadOnly();
        }

        /// <summary>
        /// A stack gives depth-first order, and children are pushed in reverse so the first child
        /// is popped first. A root with children A and B, where A has child A1, is visited as root,
        /// A, A1, B.
        /// </summary>
        public void WalkTreeDownWithAction(Action<N> action) {
            var queue = new Stack<N>();

            queue.Push((N)this);

            while (queue.Any()) {
                var n = queue.Pop();
                action(n);

                foreach (var node in n.Children.Reverse()) {
                    queue.Push(node);
                }
            }
        }

        /// <summary>
        /// The stack never holds more than one node: it visits this node, then its parent, and so
        /// on up to the root.
        /// </summary>
        public void WalkTreeUpWithAction(Action<N> action) {
            var queue = new Stack<N>();

            queue.Push((N)this);

            while (queue.Any()) {
                var n = queue.Pop();
                action(n);

                if (n.Parent != null) {
                    queue.Push(n.Parent);
                }
            }
        }

        /// <summary>
        /// Only this node's own children and items are sorted, not deeper levels.
        /// </summary>
        public void Sort() {
            children.Sort(CompareNodes);
            items.Sort(CompareItems);
        }

        /// <summary>
        /// Returns 0 for every pair, so subclasses override these methods to define an order.
        /// </summary>
        protected virtual int CompareNodes(N n1, N n2) {
            return 0;
        }

        protected virtual int CompareItems(I i1, I i2) {
            return 0;
        }

        /// <summary>
        /// Called by AddChildNode with this node and by RemoveChildNode with null.
        /// </summary>
        protected virtual void SetParent(N node) {
            this.parent = node;
        }

        /// <summary>
        /// Children are only removed from the list, not disposed, and ancestors' totals are not
        /// changed. After this the lists are null, so further calls on the node throw.
        /// </summary>
        public virtual void Dispose() {
            items.Clear();
            children.Clear();

            parent = null;
            items = null;
            children = null;
        }
    }
}
