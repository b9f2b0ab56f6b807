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
            SetSelectedItemsToGrid(grid);
            // A new handler is added on every assignment of the list, and none is ever removed, so
            // handlers accumulate.
            grid.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e1)
            {
                ReSetSelectedItems(grid);
            };
        }

        private static void ReSetSelectedItems(DataGrid grid)
        {
            // The list is cleared and refilled in place, so a bound collection keeps its identity;
            // it must be non-null and writable.
            var selectedRows = GetSelectedRows(grid);
            if (grid.SelectedItems != null)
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
