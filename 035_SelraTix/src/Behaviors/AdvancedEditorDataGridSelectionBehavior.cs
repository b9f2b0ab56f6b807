using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Microsoft.Xaml.Behaviors;
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.UI.AdvancedEditor;
using SelraTix.WPF.Commons;

namespace SelraTix.Behaviors
{
    /// <summary>
    /// Handles two things for AdvancedEditor DataGrids, both triggered on SelectionChanged
    /// 1. Focus first cell of selected row
    /// 2. If rows were removed, select the row at the previous index (or the last row) once the collection has changed
    /// 
    /// Also focus the selected row on sort.
    /// </summary>
    public class AdvancedEditorDataGridSelectionBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Index selected before the latest SelectionChanged, used to pick the replacement row
        /// after a delete.
        /// </summary>
        private int _lastKnownSelectedIndex;
        /// <summary>
        /// Row count from the last CollectionChanged; a current count below it means rows were
        /// removed.
        /// </summary>
        private int _lastKnownCollectionSize;
        /// <summary>
        /// Set when a removal was seen on SelectionChanged so the next CollectionChanged restores
        /// the selection.
        /// </summary>
        private bool _selectNextItemAfterCollectionChanged;

        protected override void OnAttached()
        {
            AssociatedObject.SelectionChanged += HandleSelectionChanged;
            AssociatedObject.Sorting += HandleSorting;
            AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
            ICollectionView? view = CollectionViewSource.GetDefaultView(AssociatedObject.Items);
            if (view != null)
            {
                view.CollectionChanged += HandleCollectionChanged;
            }
            // Each load adds another anonymous handler and these lambdas are never removed in
            // OnDetaching.
            AssociatedObject.Loaded += (_, _) =>
            {
                // for some reason the flyout isn't initialised until after this object is attached;
                // wait until object is loaded to ensure we can find the flyout parent (if it exists)
                Flyout? flyout = AssociatedObject.FindAncestor<Flyout>();
                if (flyout != null)
                {
                    flyout.IsOpenChanged += HandleFlyoutOpenClosed;
                }
            };
            AssociatedObject.Unloaded += (_, _) =>
            {
                Flyout? flyout = AssociatedObject.FindAncestor<Flyout>();
                if (flyout != null)
                {
                    flyout.IsOpenChanged -= HandleFlyoutOpenClosed;
                }
            };
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SelectionChanged -= HandleSelectionChanged;
            AssociatedObject.Sorting -= HandleSorting;
            AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
            ICollectionView? view = CollectionViewSource.GetDefaultView(AssociatedObject.Items);
            if (view != null)
            {
                view.CollectionChanged -= HandleCollectionChanged;
            }
        }

        private void HandleSelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
        {
            int previousSelectedIndex = _lastKnownSelectedIndex;
            _lastKnownSelectedIndex = AssociatedObject.SelectedIndex;

            // A change that both adds and removes items is a plain move of the selection, not a
            // delete, so it is ignored.
            if (!AssociatedObject.IsLoaded || eventArgs.AddedItems.IsNotEmpty() && eventArgs.RemovedItems.IsNotEmpty() || !IsActiveView())
            {
                return;
            }
            int dataGridSize = GetItemCountInDataGrid();
            // After a delete the old index is clamped to the new end, e.g. index 4 of 5 rows with
            // two removed becomes 2.
            if (_lastKnownCollectionSize > dataGridSize)
            {
                if (previousSelectedIndex >= dataGridSize)
                {
                    previousSelectedIndex = dataGridSize - 1;
                }
                // An empty grid clamps to -1, which leaves nothing to select.
                if (previousSelectedIndex < 0)
                {
                    return;
                }
                _lastKnownSelectedIndex = previousSelectedIndex;
                // The restore waits for CollectionChanged because at this point the view may not
                // yet reflect the removal.
                _selectNextItemAfterCollectionChanged = true;
            }
            DataGridRow? selectedDataGridRow = GetSelectedDataGridRow();
            if (selectedDataGridRow == null)
            {
                return;
            }
            DataGridCell? selectedCell = AssociatedObject.FindCell(selectedDataGridRow, 0);
            selectedCell?.Focus();
        }

        private void HandleSorting(object sender, DataGridSortingEventArgs e)
        {
            FocusSelectedRow();
        }

        private void HandleFlyoutOpenClosed(object sender, System.EventArgs e)
        {
            Flyout flyout = (Flyout) sender;
            if (!flyout.IsOpen)
            {
                // The DataGrid does not always autoscroll to the currently selected row if this change is made
                // To force it to scroll we say no selected row, then select the originally selected row
                int oldSelectedIndex = AssociatedObject.SelectedIndex;
                // Clearing and then re-setting the same index raises two SelectionChanged events,
                // which forces the grid to scroll.
                AssociatedObject.SelectedIndex = -1;
                AssociatedObject.SelectedIndex = oldSelectedIndex;
            }
        }

        private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The result is discarded; the call is made only for its side effect of realising and
            // scrolling the selected row into view.
            if (e.NewValue is bool newValue && newValue && AssociatedObject.FindAncestor<AdvancedEditorGridView>() == null)
            {
                GetSelectedDataGridRow();
            }
        }

        private DataGridRow? GetSelectedDataGridRow()
        {
            var selectedItem = AssociatedObject.SelectedItem;
            if (selectedItem != null)
            {
                // With virtualisation a row off screen has no container, so the layout is updated
                // and the item scrolled into view before the lookup is retried.
                DataGridRow? dataGridRow = AssociatedObject.ItemContainerGenerator.ContainerFromItem(selectedItem) as DataGridRow;
                if (dataGridRow == null)
                {
                    AssociatedObject.UpdateLayout();
                    AssociatedObject.ScrollIntoView(selectedItem);
                    dataGridRow = AssociatedObject.ItemContainerGenerator.ContainerFromItem(selectedItem) as DataGridRow;
                }
                if (dataGridRow != null)
                {
                    return dataGridRow;
                }
            }
            return null;
        }

        private void HandleCollectionChanged(object? sender, NotifyCollectionChangedEventArgs? e)
        {
            // Collection changes may arrive off the UI thread, and the selection must be set on
            // it.
            PresentationExtensions.RunOnUIThread(() =>
            {
                // The size is refreshed on every change, so the next SelectionChanged compares
                // against the latest count.
                _lastKnownCollectionSize = AssociatedObject.Items.Count;
                if (_selectNextItemAfterCollectionChanged)
                {
                    _selectNextItemAfterCollectionChanged = false;
                    AssociatedObject.SelectedIndex = _lastKnownSelectedIndex;
                }
            }, DispatcherPriority.Normal);
        }

        private void FocusSelectedRow()
        {
            if (!IsActiveView())
            {
                return;
            }
            DataGridRow? selectedFocussedDataGridRow = GetSelectedDataGridRow();
            if (selectedFocussedDataGridRow == null)
            {
                return;
            }
            DataGridCell? selectedCell = AssociatedObject.FindCell(selectedFocussedDataGridRow, 0);
            selectedCell?.Focus();
        }

        /// <summary>
        /// Check if the associated view is visible (including whether a flyout is open or not)
        /// </summary>
        private bool IsActiveView()
        {
            if (!AssociatedObject.IsVisible)
            {
                return false;
            }

            // Most pages and dialogues are inside of Windows
            if (AssociatedObject.FindAncestor<Window>() != null)
            {
                return true;
            }

            // Others are inside of flyouts, which are on the Main Window
            Flyout? flyoutParent = AssociatedObject.FindAncestor<Flyout>();

            // A grid outside any flyout and outside a window is treated as inactive while any
            // flyout on the main window is open.
            if (flyoutParent == null)
            {
                // If we are not in a flyout we cannot be in the mainwindow if another flyout is still open
                Flyout? openFlyout = WindowManager.GetMainWindow().FindVisualChild<Flyout>(flyout => flyout.IsOpen);
                if (openFlyout != null)
                {
                    return false;
                }
            }

            // Is not open, is probably not active
            if (flyoutParent != null && !flyoutParent.IsOpen)
            {
                return false;
            }

            return true;
        }

        private int GetItemCountInDataGrid()
        {
            // When bound to a view, the source collection is counted, which includes items the
            // filter hides.
            if (AssociatedObject.ItemsSource is ICollectionView collectionView)
            {
                return collectionView.SourceCollection?.Cast<object>()?.Count() ?? 0;
            }
            else
            {
                return AssociatedObject.Items.Count;
            }
        }
    }
}
