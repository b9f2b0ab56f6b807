using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using SelraTix.UI.Common;
using SelraTix.WPF.Commons;

namespace SelraTix.Behaviors
{
    // Keeps the TreeView selection in sync with the bound SelectedItem, expanding and scrolling to the selected node.
    internal class AdvancedEditorTreeViewSelectedItemBehavior : Behavior<TreeView>
    {
        public ITreeNodeBase? SelectedItem
        {
            get { return (ITreeNodeBase?) GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public bool IsViewSelected
        {
            get { return (bool) GetValue(IsViewSelectedProperty); }
            set { SetValue(IsViewSelectedProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(ITreeNodeBase), typeof(AdvancedEditorTreeViewSelectedItemBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static readonly DependencyProperty IsViewSelectedProperty =
            DependencyProperty.Register("IsViewSelected", typeof(bool), typeof(AdvancedEditorTreeViewSelectedItemBehavior), null);

        /// <summary>
        /// Guards against re-entry when setting IsSelected raises SelectedItemChanged, which would
        /// write SelectedItem back.
        /// </summary>
        private bool _updatingSelectedItem = false;
        // For TreeViews on flyout panels that are reopened we reset the selected item, this results in a very long and difficult to track update
        // For the behaviours we attach to these controls ensure they scroll back to the correct node when this happens
        private Point _lastKnownSelectedItemLocation;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            // Base detach runs first, but AssociatedObject is still set, so the unsubscribe still
            // works.
            base.OnDetaching();
            AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_updatingSelectedItem)
            {
                return;
            }
            SelectedItem = e.NewValue as ITreeNodeBase;
        }

        /// <summary>
        /// Expands every ancestor of the new node in turn, realising containers as needed, then
        /// selects, focuses and scrolls it.
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                ITreeNodeBase? selectedViewModel = e.NewValue as ITreeNodeBase;
                if (selectedViewModel == null)
                {
                    return;
                }
				AdvancedEditorTreeViewSelectedItemBehavior thisObject = (AdvancedEditorTreeViewSelectedItemBehavior) d;
				// Only a view marked selected reacts, so hidden views do not steal focus or
				// scroll.
				if (!thisObject.IsViewSelected)
                {
                    return;
                }

				TreeView? treeView = thisObject.AssociatedObject;
                if (treeView == null)
				{
					return;
				}

                if (thisObject._updatingSelectedItem)
                {
                    return;
                }
				try
                {
                    thisObject._updatingSelectedItem = true;

                    // Builds the path root-first, e.g. root, folder, leaf, so each container is
                    // looked up inside its expanded parent.
                    List<ITreeNodeBase> hierarchy = new() { selectedViewModel };
                    ITreeNodeBase? parent = selectedViewModel.Parent;
                    while (parent != null)
                    {
                        hierarchy.Insert(0, parent);
                        parent = parent.Parent;
                    }

                    ItemsControl expandedNode = treeView;
                    bool firstLoad = false;
                    foreach (ITreeNodeBase currentViewModel in hierarchy)
                    {
                        // Try to get the container of the node, updating the layout if it is not generated yet
                        TreeViewItem? currentNode = expandedNode.ItemContainerGenerator.ContainerFromItem(currentViewModel) as TreeViewItem;
                        // A missing container can be created by a layout pass once the parent is
                        // expanded.
                        if (currentNode == null)
                        {
                            expandedNode.UpdateLayout();
                            currentNode = expandedNode.ItemContainerGenerator.ContainerFromItem(currentViewModel) as TreeViewItem;

                            // We are not scrolling to a previous location, we are scrolling to the newly selected item
                            firstLoad = true;
                        }

                        // When layout alone is not enough under virtualisation, the panel is asked
                        // to bring the index into view so the container is generated.
                        if (currentNode == null)
                        {
                            // Find the virtualising panel that handles the tree view node - this may fail if the tree view has no nodes
                            VirtualizingPanel? expandedNodePanel = expandedNode.FindVisualChild<VirtualizingPanel>();
                            if (expandedNodePanel == null)
                            {
                                return;
                            }


                            // Try to find the item's index and ask the virtualising panel to make sure this node is visible
                            int nodeIndex = expandedNode.Items.IndexOf(currentViewModel);
                            if (nodeIndex < 0)
                            {
                                return;
                            }

                            expandedNodePanel.BringIndexIntoViewPublic(nodeIndex);

                            currentNode = expandedNode.ItemContainerGenerator.ContainerFromIndex(nodeIndex) as TreeViewItem;

                            // We are not scrolling to a previous location, we are scrolling to the newly selected item
                            firstLoad = true;
                        }
                        
                        // The node could not be loaded, stop here
                        if (currentNode == null)
                        {
                            return;
                        }

                        if (currentViewModel == selectedViewModel)
                        {
                            currentNode.IsSelected = true;
                            currentNode.Focus();

                            // When a container had to be generated, the scroll is shifted by the
                            // difference between the node's new position and its last known one,
                            // so it appears where it was before.
                            if (firstLoad)
                            {
                                // We want to roughly scroll to the currently selected node, then set the scroll position to the last known selected position
                                treeView.UpdateLayout();
                                Point newNodePosition = currentNode.TransformToAncestor(treeView).Transform(new Point(0, 0));
                                double scrollChange = newNodePosition.Y - thisObject._lastKnownSelectedItemLocation.Y;

                                ScrollViewer scrollViewer = treeView.FindVisualChild<ScrollViewer>()!;
                                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + scrollChange);
                            }
                            else
                            {
                                // When no container had to be generated, the current position is
                                // recorded for a later restore.
                                thisObject._lastKnownSelectedItemLocation = currentNode.TransformToAncestor(treeView).Transform(new Point(0, 0));
                            }
                            break;
                        }
                        else
                        {
                            // Not the end point of the loop, expand the node
                            currentNode.IsExpanded = true;
                        }

                        expandedNode = currentNode;
                    }
                }
                finally
                {
                    thisObject._updatingSelectedItem = false;
                }
            }
            catch
            {
            }
        }
    }
}
