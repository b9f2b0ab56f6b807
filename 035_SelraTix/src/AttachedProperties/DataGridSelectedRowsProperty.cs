/*
 * Keeps a bound IList and a DataGrid's multi-selection in step in both directions. Assigning a
 * list clears the grid's selection and selects each item of the list. After that, each
 * SelectionChanged event empties the list and refills it from grid.SelectedItems. The handler is
 * detached while the list is copied into the grid, so the Clear and Add calls on the grid do not
 * write back into the list being read.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.AttachedProperties
{
	public sealed class DataGridSelectedRowsProperty : FrameworkElement
	{
		public static readonly DependencyProperty SelectedRowsProperty =
			DependencyProperty.RegisterAttached("SelectedRows", typeof(IList),
				typeof(DataGridSelectedRowsProperty), new FrameworkPropertyMetadata(null, OnSelectedItemsChanged));
		public static IList GetSelectedRows(DependencyObject d)
		{
			return (IList)d.GetValue(SelectedRowsProperty);
		}

		public static void SetSelectedRows(DependencyObject d, IList value)
		{
			d.SetValue(SelectedRowsProperty, value);
		}

		/// <summary>
		/// Every change of the bound list copies it into the grid and keeps a single
		/// SelectionChanged handler subscribed while the bound list is non-null.
		/// </summary>
		private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The property only works on a DataGrid; attaching it to any other element throws
			// InvalidCastException at this cast.
			var grid = (DataGrid)d;

			grid.SelectionChanged -= OnGridSelectionChanged;
			SetSelectedItemsToGrid(grid);

			if (e.NewValue != null)
			{
				// When the list is set to null the handler stays detached, and the grid's
				// selection is left empty by the copy above.
				grid.SelectionChanged += OnGridSelectionChanged;
			}
		}

		private static void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ReSetSelectedItems((DataGrid)sender);
		}

		private static void ReSetSelectedItems(DataGrid grid)
		{
			var selectedItems = GetSelectedRows(grid);

			if (grid.SelectedItems != null)
			{
				// The bound list must accept Clear and Add. It is rebuilt in the grid's selection
				// order on every change rather than updated with only the differences.
				selectedItems.Clear();
				foreach (var item in grid.SelectedItems)
				{
					selectedItems.Add(item);
				}
			}
		}

		private static void SetSelectedItemsToGrid(DataGrid grid)
		{
			var selectedItems = GetSelectedRows(grid);

			grid.SelectedItems.Clear();
			if (selectedItems is { Count: > 0 })
			{
				foreach (var item in selectedItems)
				{
					grid.SelectedItems.Add(item);
				}
			}
		}
	}
}
