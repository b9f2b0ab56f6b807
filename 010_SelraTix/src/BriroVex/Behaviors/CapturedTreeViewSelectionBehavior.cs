/*
 * Keeps a TreeView's selection and the bindable SelectedItem in step in both directions. A user
 * pick in the tree raises SelectedItemChanged, and the handler writes the node into SelectedItem.
 * A new node set on SelectedItem runs OnSelectedItemChanged, which builds the node's Parent chain
 * from the root down. It then walks the tree level by level, expanding each ancestor and creating
 * its item container if needed, and finally selects and focuses the target. The shared
 * _updatingSelectedItem flag stops each direction from re-triggering the other.
 */
using Microsoft.Xaml.Behaviors;
using SelraTix.WPF.Commons;
using BriroVex.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BriroVex.Behaviors
{
    public class CapturedTreeViewSelectionBehavior : Behavior<TreeView>
    {
        /// <summary>
        /// Binds two-way by default, so a bound node comes in through OnSelectedItemChanged and a
        /// node the user picks goes back out through the setter.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(ICapturedTreeNodeBase), typeof(CapturedTreeViewSelectionBehavior),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        /// <summary>
        /// True only while OnSelectedItemChanged is driving the tree; setting IsSelected there
        /// raises SelectedItemChanged, and this flag makes that handler ignore the echo.
        /// </summary>
        private bool _updatingSelectedItem;

        public ICapturedTreeNodeBase SelectedItem
        {
            get { return (ICapturedTreeNodeBase)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribes the handler added in OnAttached, so a detached behavior no longer
            // writes SelectedItem.
            AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Null or a value that is not a node returns at once, so clearing SelectedItem
                // leaves the tree's current selection untouched.
                if (e.NewValue is not ICapturedTreeNodeBase node)
                    return;

                var behavior = (CapturedTreeViewSelectionBehavior)d;
                var tree = behavior.AssociatedObject;
                // Nothing to drive before the behavior is attached.
                if (tree == null)
                    return;

                if (behavior._updatingSelectedItem)
                    return;

                try
                {
                    behavior._updatingSelectedItem = true;

                    // Build ancestor chain from root down to the target node.
                    var ancestors = new List<ICapturedTreeNodeBase> { node };
                    // Example: target C under B under root A gives the list [A, B, C], because
                    // each parent is inserted at the front.
                    var current = node.Parent;
                    while (current != null)
                    {
                        ancestors.Insert(0, current);
                        current = current.Parent;
                    }

                    // Walk down the tree, expanding each ancestor and using the
                    // generator's ContainerFromItem.
                    ItemsControl parent = tree;
                    foreach (var item in ancestors)
                    {
                        var container = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                        if (container == null)
                        {
                            // A container from an expansion in the previous step may not exist
                            // until layout runs, so layout is forced once and the lookup retried.
                            parent.UpdateLayout();
                            container = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                        }

                        if (container == null)
                        {
                            // Virtualized out — scroll the ancestor's panel into view
                            var panel = parent.FindVisualChild<VirtualizingPanel>();
                            if (panel == null)
                                return;

                            // An index below zero means the ancestor is not in this level's Items,
                            // so the walk stops.
                            int ancestorIndex = parent.Items.IndexOf(item);
                            if (ancestorIndex < 0)
                                return;

                            panel.BringIndexIntoViewPublic(ancestorIndex);
                            container = parent.ItemContainerGenerator.ContainerFromIndex(ancestorIndex) as TreeViewItem;
                        }

                        // A return here leaves the ancestors already visited expanded, but nothing
                        // selected.
                        if (container == null)
                            return;

                        // The final node gets selected, intermediate nodes get expanded.
                        if (item == node)
                        {
                            container.IsSelected = true;
                            container.Focus();
                            break;
                        }

                        // Expanding makes this item generate its children, and the next step looks
                        // inside it.
                        container.IsExpanded = true;
                        parent = container;
                    }
                }
                finally
                {
                    // Runs on every early return inside the try as well, so the flag is never left
                    // set.
                    behavior._updatingSelectedItem = false;
                }
            }
            catch
            {
                // Selection sync is best-effort; don't crash on tree navigation failures.
            }
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_updatingSelectedItem)
                return;
            // A selected item that is not a node writes null, which OnSelectedItemChanged then
            // ignores.
            SelectedItem = e.NewValue as ICapturedTreeNodeBase;
        }
    }
}
