/*
 * Keeps a DataGrid's selected item scrolled into view. InvokeAsync queues the scroll to run after
 * the selection change has been processed. UpdateLayout runs first so ScrollIntoView works on
 * current layout. A cleared selection (null) scrolls nowhere.
 */
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace SelraTix.Behaviors
{
    /// <summary>
    /// Scrolls a DataGrid to the selected item
    /// </summary>
    public class ScrollIntoDataGridViewBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            AssociatedObject.SelectionChanged += OnDataGridSelectionChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SelectionChanged -= OnDataGridSelectionChanged;
        }

        private void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dataGrid = AssociatedObject;
            dataGrid.Dispatcher.InvokeAsync(() =>
            {
                dataGrid.UpdateLayout();

                if (dataGrid.SelectedItem != null)
                {
                    dataGrid.ScrollIntoView(dataGrid.SelectedItem);
                }
            });
        }

    }
}
