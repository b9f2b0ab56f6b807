// Stand-in for gong-wpf-dragdrop's DropInfo (the package is not served here): worked out from a WPF
// drag event over an element: the data, the items-control item under the mouse and the insert gap.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public class DropInfo : IDropInfo
    {
        public DropInfo(object sender, DragEventArgs e)
        {
            Data = e.Data;

            if (sender is ItemsControl itemsControl && e.OriginalSource is DependencyObject source)
            {
                var container = FindItemContainer(source, itemsControl);
                if (container != null)
                {
                    VisualTargetItem = container;
                    var owner = ItemsControl.ItemsControlFromItemContainer(container);
                    TargetItem = owner.ItemContainerGenerator.ItemFromContainer(container);
                    int index = owner.ItemContainerGenerator.IndexFromContainer(container);
                    // Dropping on the lower half of an item inserts after it.
                    bool lowerHalf = e.GetPosition(container).Y > container.ActualHeight / 2;
                    InsertIndex = lowerHalf ? index + 1 : index;
                    InsertAfterTargetItem = lowerHalf;
                }
                else
                {
                    InsertIndex = itemsControl.Items.Count;
                }
            }
        }

        public object Data { get; }

        public object TargetItem { get; }

        public int InsertIndex { get; }

        public UIElement VisualTargetItem { get; }

        public DragDropEffects Effects { get; set; }

        public Type DropTargetAdorner { get; set; }

        internal bool InsertAfterTargetItem { get; }

        /// <summary>
        /// The nearest item container above the element that belongs to the target control or to one
        /// of its nested item hierarchies (TreeViewItem); a DataGrid's cells are passed over for the row.
        /// </summary>
        private static FrameworkElement FindItemContainer(DependencyObject element, ItemsControl root)
        {
            while (element != null && element != root)
            {
                if (element is FrameworkElement fe
                    && ItemsControl.ItemsControlFromItemContainer(fe) is ItemsControl owner
                    && (owner == root || owner is HeaderedItemsControl))
                {
                    return fe;
                }
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }
    }
}
