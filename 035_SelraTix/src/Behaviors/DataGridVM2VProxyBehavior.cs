/*
 * Lets the object set as a DataGrid's DataContext drive its selection and focus without a
 * reference to the grid. When the DataContext changes, reflection finds the new context's events
 * whose handler type fits one of three parameterless delegates, and subscribes the matching
 * private handler. Mark stores the selected row's index; restore refreshes the default collection
 * view, reselects by that index, then focuses the selected row. Restore does nothing unless a mark
 * came first.
 */
using SelraTix.Presentation;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;

namespace SelraTix.Behaviors
{
    public class DataGridVM2VProxyBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// An event is wired only when its handler type can hold one of these delegate types.
        /// </summary>
        public delegate void FocusSelectedRowHandler();
        public delegate void MarkSelectedRowHandler();
        public delegate void RestoreSelectedRowHandler();

        /// <summary>
        /// Row index saved by HandleMarkSelectedRow; -1 means nothing is saved.
        /// </summary>
        int beforeDeleteRowsIndex = -1;

        protected override void OnAttached()
        {
            AssociatedObject.DataContextChanged += OnDataContextChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var proxy = e.NewValue;
            if (proxy == null)
                return;

            foreach (var evt in proxy.GetType().GetEvents())
            {
                Delegate del = null;
                // Checks run in this order, so each event gets at most one handler, the first type
                // that fits.
                if (evt.EventHandlerType.IsAssignableFrom(typeof(FocusSelectedRowHandler)))
                    del = Delegate.CreateDelegate(
                        evt.EventHandlerType,
                        this,
                        nameof(HandleFocusSelectedRow));
                else if (evt.EventHandlerType.IsAssignableFrom(typeof(MarkSelectedRowHandler)))
                    del = Delegate.CreateDelegate(
                        evt.EventHandlerType,
                        this,
                        nameof(HandleMarkSelectedRow));
                else if (evt.EventHandlerType.IsAssignableFrom(typeof(RestoreSelectedRowHandler)))
                    del = Delegate.CreateDelegate(
                        evt.EventHandlerType,
                        this,
                        nameof(HandleRestoreSelectedRow));

                if (del != null)
                    evt.AddEventHandler(proxy, del);
            }
        }

        private void HandleFocusSelectedRow()
        {
            var item = AssociatedObject.SelectedItem;

            if (item != null)
            {
                // ContainerFromItem gives null for rows not currently generated, such as
                // virtualized ones off screen, so the item is scrolled into view and looked up
                // again; if it is still null, nothing is focused.
                var row = AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;

                if (row == null)
                {
                    AssociatedObject.ScrollIntoView(item);
                    row = AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                }

                if (row != null)
                {
                    // Focus goes to whatever cell FindCell returns for this row with argument 0,
                    // and nothing happens if it returns null.
                    var cell = VisualTreeHelpers.FindCell(AssociatedObject, row, 0);
                    cell?.Focus();
                }
            }
        }

        private void HandleMarkSelectedRow()
        {
            var item = AssociatedObject.SelectedItem;

            if (item != null)
            {
                var row = AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;

                if (row == null)
                {
                    AssociatedObject.ScrollIntoView(item);
                    row = AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                }

                if (row != null)
                {
                    // If no row container was found, the previously saved index stays.
                    beforeDeleteRowsIndex = AssociatedObject.ItemContainerGenerator.IndexFromContainer(row);
                }
            }
        }

        private void HandleRestoreSelectedRow()
        {
            if (beforeDeleteRowsIndex < 0)
                return;

            // The refresh makes the count and positions below match the current items and any
            // filter.
            var view = CollectionViewSource.GetDefaultView(AssociatedObject.ItemsSource);

            view.Refresh();

            var filteredCount = view.Cast<object>().Count();
            // For example, with index 5 saved and 3 items left, the last item is selected. With
            // index 1 and 4 items left, the item now at position 1 is selected. With no items
            // left, the selection is cleared.
            if (filteredCount == 0)
            {
                AssociatedObject.SelectedItem = null;
            }
            else if (beforeDeleteRowsIndex >= filteredCount)
            {
                AssociatedObject.SelectedItem = view.Cast<object>().Last();
            }
            else if (beforeDeleteRowsIndex >= 0)
            {
                AssociatedObject.SelectedItem = view.Cast<object>().ElementAt(
                    beforeDeleteRowsIndex);
            }

            // Clearing the mark makes a later restore with no new mark do nothing.
            beforeDeleteRowsIndex = -1;

            HandleFocusSelectedRow();
        }
    }
}
