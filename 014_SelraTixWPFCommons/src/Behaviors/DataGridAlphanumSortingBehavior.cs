/*
 * Replaces a DataGrid's built-in column sort with an alphanumeric one. On each sort request it
 * flips the column's direction and installs a comparer on the grid's ListCollectionView. The
 * comparer reads the property named by the column's SortMemberPath from each item by reflection.
 * It compares DateTime values with the default comparer and all other values as strings through
 * AlphanumericComparer.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SelraTix.Commons;
using Microsoft.Xaml.Behaviors;

namespace SelraTix.WPF.Commons.Behaviors
{
    public class DataGridAlphanumSortingBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            AssociatedObject.Sorting += SortHandler;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Sorting -= SortHandler;
        }

        private void SortHandler(object sender, DataGridSortingEventArgs e)
        {
            // Marking the event handled stops the grid from applying its own sort.
            e.Handled = true;

            var column = e.Column;
            // Any state other than Ascending, including an unsorted column, becomes Ascending, so
            // the first click sorts ascending and later clicks alternate.
            column.SortDirection = column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;

            // Only a ListCollectionView accepts CustomSort; with any other view the sort is not
            // applied.
            if (CollectionViewSource.GetDefaultView(AssociatedObject.ItemsSource) is ListCollectionView lcv)
            {
                lcv.CustomSort = new ColumnComparer(column);
            }
        }

        private class ColumnComparer : IComparer
        {
            private readonly DataGridColumn _column;
            private readonly AlphanumericComparer _alphanumericComparer;

            public ColumnComparer(DataGridColumn column)
            {
                this._column = column;
                _alphanumericComparer = new AlphanumericComparer();
            }

            public int Compare(object x, object y)
            {
                // SortMemberPath is used as a single property name on the item's runtime type, not
                // as a dotted binding path.
                object? valueX = x.GetType().GetProperty(_column.SortMemberPath).GetValue(x);
                object? valueY = y.GetType().GetProperty(_column.SortMemberPath).GetValue(y);

                // The direction is read at compare time, and swapping the arguments reverses the
                // order.
                if (_column.SortDirection == ListSortDirection.Descending)
                {
                    return this.CompareValues(valueY, valueX);
                }

                return this.CompareValues(valueX, valueY);
            }

            private int CompareValues(object xValue, object yValue)
            {
                // When either side is a DateTime, the default comparer orders dates
                // chronologically instead of by their text.
                if (xValue is DateTime || yValue is DateTime)
                {
                    return Comparer.Default.Compare(xValue, yValue);
                }

                // Every other value, numbers included, is compared through its string form.
                return _alphanumericComparer.Compare(xValue.SafeToString(), yValue.SafeToString());
            }
        }
    }
}
