/*
 * Exposes a DataGrid's selection as two bindable properties that bind two-way by default.
 * SelectedItems receives a new array snapshot of the grid's selected items on every selection
 * change. SelectedItem follows the item of the grid's current cell. Values flow only from the grid
 * to these properties; nothing here writes them back into the grid.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace SelraTix.WPF.Commons.Behaviors
{
    public class DataGridSelectedItemsBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Two-way by default, so a view-model property bound in XAML receives updates without
        /// setting a binding mode.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IEnumerable), typeof(DataGridSelectedItemsBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(DataGridSelectedItemsBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public IEnumerable SelectedItems
        {
            get => (IEnumerable)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public object? SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        protected override void OnAttached()
        {
            this.AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
            this.AssociatedObject.CurrentCellChanged += AssociatedObject_CurrentCellChanged;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
            this.AssociatedObject.CurrentCellChanged -= AssociatedObject_CurrentCellChanged;
        }

        private void AssociatedObject_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // Copying into a fresh array gives the binding a new reference on every change and
            // detaches it from the grid's live collection. Example: three selected rows give an
            // array of length 3; clearing the selection gives an empty array, never null.
            var selectedItems = new object[this.AssociatedObject.SelectedItems.Count];
            this.AssociatedObject.SelectedItems.CopyTo(selectedItems, 0);
            SelectedItems = selectedItems;
        }

        private void AssociatedObject_CurrentCellChanged(object sender, System.EventArgs e)
        {
            // A current cell without an item reports UnsetValue; that case is skipped, so
            // SelectedItem keeps its last value.
            if (this.AssociatedObject.CurrentCell.Item != DependencyProperty.UnsetValue)
            {
                SelectedItem = this.AssociatedObject.CurrentCell.Item;
            }
        }
    }
}
