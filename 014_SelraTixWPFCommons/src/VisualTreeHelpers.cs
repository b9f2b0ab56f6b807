/*
 * Extension methods for searching the WPF visual tree. They walk up to the nearest ancestor of a
 * type, search depth-first down for the first or every descendant of a type, and locate a DataGrid
 * cell by row container and column index. For the cell, the row template is applied or the row
 * scrolled into view when needed. The behaviors use FindAncestor to map a clicked element to its
 * cell and row, and FindVisualChild to reach a ComboBox's text box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace SelraTix.WPF.Commons
{
    public static class VisualTreeHelpers
    {
        #region FindAncestor
        /// <summary>
        /// Starts at the parent, so current itself is never returned even when it is a T; it
        /// returns null at the root, and current must be a Visual or Visual3D, as
        /// VisualTreeHelper.GetParent requires.
        /// </summary>
        public static T? FindAncestor<T>(this DependencyObject current) where T : DependencyObject
        {
            current = VisualTreeHelper.GetParent(current);

            while (current != null)
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }
        #endregion

        #region FindVisualChild
        /// <summary>
        /// Depth-first pre-order: each child is tested before its descendants, and an earlier
        /// sibling's whole subtree is searched before a later sibling; the parent itself is never
        /// tested.
        /// </summary>
        public static T? FindVisualChild<T>(this DependencyObject parent, Predicate<T>? predicate = null) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            var count = VisualTreeHelper.GetChildrenCount(parent);
            
            T? foundChild = null;

            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T childType)
                {
                    if (predicate == null || predicate.Invoke(childType))
                    {
                        foundChild = childType;
                        break;
                    }
                }

                // A T child rejected by the predicate still has its subtree searched; foundChild
                // is overwritten here, so it ends null when no subtree matches.
                foundChild = FindVisualChild(child, predicate);
                if (foundChild != null)
                {
                    break;
                }
            }

            return foundChild;
        }
        #endregion

        #region FindCell
        public static DataGridCell? FindCell(this DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            var presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);

            // A row whose template has not been applied has no cells presenter yet; ApplyTemplate
            // builds it for a second lookup.
            if (presenter == null)
            {
                rowContainer.ApplyTemplate();
                presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
            }

            if (presenter != null)
            {
                var cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;

                // When the cell has no container yet, the row and column are scrolled into view
                // and the lookup is tried once more; the result can still be null.
                if (cell == null)
                {
                    dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                    cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                }

                return cell;
            }

            return null;
        }
        #endregion

        #region FindVisualChildren
        /// <summary>
        /// Lazy: yields every match in depth-first pre-order, including matches nested inside other
        /// matches, but never depObj itself.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);

                    if (child != null && child is T t)
                    {
                        yield return t;
                    }


                    foreach (T childOfChild in FindVisualChildren<T>(child!))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
        #endregion

    }
}
