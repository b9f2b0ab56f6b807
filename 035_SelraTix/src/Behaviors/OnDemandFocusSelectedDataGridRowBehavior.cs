/*
 * Lets a view model ask its DataGrid to focus the selected row without holding a reference to the
 * grid. When the grid's DataContext changes, the behavior uses reflection to scan the new object's
 * public events. It subscribes its private parameterless handler to each event whose type accepts
 * a FocusSelectedRowHandler, then unsubscribes the same way from the old object. Raising such an
 * event scrolls the selected item into view if its row is not generated yet, then focuses that
 * row's first cell.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.Behaviors
{
    public class OnDemandFocusSelectedDataGridRowBehavior : Behavior<DataGrid>
    {
        #region Base class overrides

        protected override void OnAttached()
        {
            base.OnAttached();
            // Wiring happens per DataContext value, so the handler moves along with each view
            // model assigned to the grid.
            AssociatedObject.DataContextChanged += OnDataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
        }

        #endregion

        #region DataContext handler

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Attach events to new DataContext object; detach from old one
            if (e.NewValue != null)
            {
                object newDataContext = e.NewValue;
                foreach (EventInfo info in newDataContext.GetType().GetEvents())
                {
                    Delegate handler = null;
                    // Events are matched by delegate type, not by name, so every public event of
                    // this type on the DataContext triggers focusing.
                    if (info.EventHandlerType.IsAssignableFrom(typeof(FocusSelectedRowHandler)))
                    {
                        // Binds by method name to this instance, so renaming
                        // HandleFocusSelectedRow fails only at runtime, when the DataContext is
                        // set.
                        handler = Delegate.CreateDelegate(info.EventHandlerType, this, "HandleFocusSelectedRow");
                    }

                    if (handler != null)
                    {
                        info.AddEventHandler(newDataContext, handler);
                    }
                }
            }
            if (e.OldValue != null)
            {
                object oldDataContext = e.OldValue;
                foreach (EventInfo info in oldDataContext.GetType().GetEvents())
                {
                    Delegate handler = null;
                    if (info.EventHandlerType.IsAssignableFrom(typeof(FocusSelectedRowHandler)))
                    {
                        // A new delegate with the same target and method compares equal to the one
                        // added earlier, so RemoveEventHandler detaches it.
                        handler = Delegate.CreateDelegate(info.EventHandlerType, this, "HandleFocusSelectedRow");
                    }

                    if (handler != null)
                    {
                        info.RemoveEventHandler(oldDataContext, handler);
                    }
                }
            }
        }

        #endregion

        #region Event handlers

        private void HandleFocusSelectedRow()
        {
            object selectedItem = AssociatedObject.SelectedItem;
            if (selectedItem != null)
            {
                // ContainerFromItem returns null while the row has no generated container, for
                // example when it is scrolled out of a virtualized grid.
                DataGridRow row = AssociatedObject.ItemContainerGenerator.ContainerFromItem(selectedItem) as DataGridRow;
                if (row == null)
                {
                    AssociatedObject.ScrollIntoView(selectedItem);
                    // If the row is still null after scrolling, nothing is focused.
                    row = AssociatedObject.ItemContainerGenerator.ContainerFromItem(selectedItem) as DataGridRow;
                }

                if (row != null)
                {
                    // Column index 0 picks the row's first cell.
                    DataGridCell cell = VisualTreeHelpers.FindCell(AssociatedObject, row, 0);
                    if (cell != null)
                    {
                        cell.Focus();
                    }
                }
            }
        }

        #endregion

        #region Events and delegates

        /// <summary>
        /// View models declare their focus-request events with this delegate type.
        /// </summary>
        public delegate void FocusSelectedRowHandler();

        #endregion
    }
}
