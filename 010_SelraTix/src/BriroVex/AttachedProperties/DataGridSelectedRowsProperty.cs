using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace BriroVex.AttachedProperties
{
    /// <summary>
    /// Attached list mirroring a DataGrid's multi-selection into a bound collection.
    /// </summary>
    public sealed class DataGridSelectedRowsProperty : FrameworkElement
    {
        public static readonly DependencyProperty SelectedRowsProperty =
            DependencyProperty.RegisterAttached("SelectedRows", typeof(IList), typeof(DataGridSelectedRowsProperty),
                new FrameworkPropertyMetadata(propertyChangedCallback: OnSelectedItemsChanged));

        public static IList GetSelectedRows(DependencyObject d)
        {
            return (IList)d.GetValue(SelectedRowsProperty);
        }

        public static void SetSelectedRows(DependencyObject d, IList value)
        {
            d.SetValue(SelectedRowsProperty, value);
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (DataGrid)d;
            grid.SelectionChanged -= OnGridSelectionChanged;
            SetSelectedItemsToGrid(grid);
            // One handler is kept per grid; it is detached while the grid is loaded from the list.
            grid.SelectionChanged += OnGridSelectionChanged;
        }

        private static void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReSetSelectedItems((DataGrid)sender);
        }

        private static void ReSetSelectedItems(DataGrid grid)
        {
            // The list is cleared and refilled in place, so a bound collection keeps its identity;
            // a null list is skipped, and a non-null one must be writable.
            var selectedRows = GetSelectedRows(grid);
            if (selectedRows != null && grid.SelectedItems != null)
            {
                selectedRows.Clear();
                foreach (var item in grid.SelectedItems)
                {
                    selectedRows.Add(item);
                }
            }
        }

        private static void SetSelectedItemsToGrid(DataGrid grid)
        {
            var list = GetSelectedRows(grid);
            // Grid selection is replaced by the list contents; a null or empty list leaves nothing
            // selected.
            grid.SelectedItems.Clear();

            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    grid.SelectedItems.Add(item);
                }
            }
        }
    }
}
