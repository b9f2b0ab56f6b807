/*
 * Binds a TreeView's selected item to a CapturedRegistry dependency property in both directions.
 * Tree clicks reach the property through a SelectedItemChanged handler that lives only while the
 * behavior is attached. Assigning the property makes the tree show that key: the ancestors are
 * expanded level by level from the root, each level is realized if virtualization has not created
 * it, and the key itself is selected and scrolled to.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using BriroVex.Models;
using System.Runtime.CompilerServices;
using SelraTix.Logging;
using SelraTix.WPF.Commons;

namespace BriroVex.Behaviors
{
    public class CapturedRegistryManagerTreeSelectionBehavior : Behavior<TreeView>
    {
        /// <summary>
        /// BindsTwoWayByDefault lets tree clicks flow back to a bound source without setting the
        /// binding mode.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem",
            typeof(CapturedRegistry),
            typeof(CapturedRegistryManagerTreeSelectionBehavior),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public CapturedRegistry SelectedItem
        {
            get => (CapturedRegistry)GetValue(SelectedItemProperty);

            set => SetValue(SelectedItemProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
        }

        /// <summary>
        /// Every failure path logs a warning and returns, and any exception is caught here, so a
        /// key that cannot be reached leaves the tree partly expanded but raises nothing.
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Clearing the property, or giving it another type, does not clear the tree's
                // selection.
                if (!(e.NewValue is CapturedRegistry selectedItem))
                {
                    return;
                }

                var treeView = ((CapturedRegistryManagerTreeSelectionBehavior)d).AssociatedObject;
                // Parents are inserted at index 0, so the list runs from root to target: for child
                // K of P of root R it ends as [R, P, K].
                var nodes = new List<CapturedRegistry> { selectedItem };
                for (var node = selectedItem.Parent; node != null; node = node.Parent)
                {
                    nodes.Insert(0, node);
                }

                ItemsControl currentContainer = treeView;
                foreach (var node in nodes)
                {
                    // ContainerFromItem returns null for items that have not been generated, as
                    // happens when virtualization skips off-screen rows.
                    if (!(currentContainer.ItemContainerGenerator.ContainerFromItem(node) is TreeViewItem container)) // if the item is not initialized
                    {
                        var virtualizingPanel = currentContainer.FindVisualChild<VirtualizingPanel>();
                        var index = currentContainer.Items.IndexOf(node);

                        // A negative index means this level does not hold the node, so there is no
                        // container to descend into.
                        if (index < 0)
                        {
                            Logger.Warn("Node '" + node + "' cannot be fount in container");
                            return;
                        }

                        virtualizingPanel?.BringIndexIntoViewPublic(index);
                        container = currentContainer.ItemContainerGenerator.ContainerFromIndex(index) as TreeViewItem;
                    }

                    if (container == null)
                    {
                        Logger.Warn("Tree view item cannot be found or created for node '" + node + "'");
                        return;
                    }

                    // Only the target is selected; ancestors are expanded and used as containers
                    // for the next level.
                    if (node == selectedItem)
                    {
                        container.IsSelected = true;
                        container.BringIntoView();
                        break;
                    }
                    // Each ancestor is expanded and laid out at once, so its children exist before
                    // the loop searches them.
                    container.IsExpanded = true;
                    container.UpdateLayout();
                    currentContainer = container;
                }
            }
            catch (Exception e1)
            {
                Logger.Warn("TreeView Selection behavior warning: " + e1.Message);
            }
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The `as` cast stores null for any other selected type.
            SelectedItem = e.NewValue as CapturedRegistry;
        }
    }
}
