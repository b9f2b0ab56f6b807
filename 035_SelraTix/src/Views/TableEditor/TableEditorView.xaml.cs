/*
 * Shows an MSI table editor made of a table selection grid and an editor grid holding the selected
 * table's rows. Each generated column becomes a DataGridMsiDataObjectEditingColumn configured from
 * the view model's table column. Column fitting and focusing are deferred to the next
 * LayoutUpdated pass through handlers that detach themselves. Once loaded, the view hands its
 * focus and fit methods to the view model as delegates. Double click or Enter reaches
 * TryStartEdit, which opens the cell editing control or, for a _Streams value naming a Binary or
 * Icon entry, jumps to that row. Header clicks sort through the view model instead of the grid's
 * built-in sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SelraTix.Commons;
using SelraTix.Converters;
using SelraTix.Database;
using SelraTix.Logging;
using SelraTix.Models;
using SelraTix.ViewModels;
using SelraTix.WPF.Commons;
using Binding = System.Windows.Data.Binding;
using BindingMode = System.Windows.Data.BindingMode;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridColumn = System.Windows.Controls.DataGridColumn;
using Style = System.Windows.Style;
using UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger;

namespace SelraTix.Views.TableEditor
{
    public partial class TableEditorView
    {
        public TableEditorView()
        {
            InitializeComponent();

            // The view takes its view model from the dependency manager rather than from XAML, so
            // DataContext is set here once (the compare window sets its own afterwards).
            DataContext = DependencyManager.Find<TableEditorViewModel>();

            // When the editor grid gets a new ItemsSource, columns are fitted at once, but only if
            // at least one column still has an Auto width.
            DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid)).AddValueChanged(
                TableEditorDataGrid, (o, e) =>
                {
                    if (TableEditorDataGrid.Columns.Count(col => col.Width.IsAuto) > 0)
                    {
                        AutoFitColumns(this, EventArgs.Empty);
                    }
                });

            TableEditorDataGrid.PreviewMouseDoubleClick += TableEditorDataGrid_PreviewMouseDoubleClick_EditCell;
            TableEditorDataGrid.PreviewMouseUp += TableEditorDataGrid_PreviewMouseUp_SelectRowBeforeContextMenuIsOpenend;
            // With no rows there is no cell to take focus, so a click on an empty grid gives
            // keyboard focus to the grid itself.
            TableEditorDataGrid.PreviewMouseUp += (sender, args) =>
            {
                if (TableEditorDataGrid.Items != null && TableEditorDataGrid.Items.Count == 0)
                {
                    Keyboard.Focus(TableEditorDataGrid);
                }
            };

            TableEditorDataGrid.PreviewKeyDown += StartEditOnEnterKeyDown;

            Loaded += (o, e) =>
            {
                // This view's own view model (DataContext) drives focus and column fitting through
                // these delegates, since it has no reference to the grids.
                var viewModel = (TableEditorViewModel)DataContext;
                viewModel.FocusSelectedTable = FocusSelectedTable;
                viewModel.FocusSelectedRow = FocusSelectedRow;
                viewModel.FocusSelectedCell = columnName => FocusCell(columnName);
                viewModel.AutoFitColumns = () => AutoFitColumns(this, EventArgs.Empty);

                // Clearing the index and then restoring it forces a real selection change, because
                // assigning the unchanged index alone would raise no change notification.
                int index = TableEditorDataGrid.SelectedIndex;
                TableEditorDataGrid.SelectedIndex = -1;
                TableEditorDataGrid.SelectedIndex = index;

                // Focuses the selected table, then the selected row; each call returns early when
                // its grid has no selected item.
                FocusSelectedTable();
                FocusSelectedRow();
                
                // AutoFitColumns detaches itself when it runs, so this subscription fits the
                // columns once, after the next layout pass has measured them.
                TableEditorDataGrid.LayoutUpdated += AutoFitColumns;

                // _windowState starts as Normal, the enum's default. A visible view refits when
                // the window is maximized, and any view refits when it is restored from maximized.
                // Transitions involving Minimized only update the stored state.
                Window.GetWindow(this).StateChanged += (o2, e2) =>
                {
                    var window = o2 as Window;
                    if ((IsVisible && _windowState == WindowState.Normal && window.WindowState == WindowState.Maximized) ||
                        (_windowState == WindowState.Maximized && window.WindowState == WindowState.Normal))
                    {
                        // Resize after screen has been redistributed
                        TableEditorDataGrid.LayoutUpdated += AutoFitColumns;
                    }

                    _windowState = window.WindowState;
                };
            };

            IsVisibleChanged += (o, e) =>
            {
                // Only autofit after the view has been loaded (needed for starting with an empty document)
                if (IsLoaded && e.NewValue != null)
                {
                    var isVisible = e.NewValue;
                    if (isVisible is bool && (bool)isVisible)
                    {
                        // Both handlers remove themselves on their first LayoutUpdated, so each
                        // time the view is shown again the columns are refitted and the selection
                        // is refocused once.
                        TableEditorDataGrid.LayoutUpdated += AutoFitColumns;
                        TableEditorDataGrid.LayoutUpdated += FocusSelectedTableAndRow;
                    }
                }
            };
        }

        /// <summary>
        /// Width held back from the grid's ActualWidth when space is shared among oversized
        /// columns, leaving room for the vertical scrollbar.
        /// </summary>
        private const double PointsOfSafetyForScrollbar = 15d;

        /// <summary>
        /// Last seen window state, which the StateChanged handler compares with the new state to
        /// detect maximize and restore transitions.
        /// </summary>
        private WindowState _windowState;
        /// <summary>
        /// Set only around ScrollIntoView in FocusSelected. While it is true, AutoFitColumns
        /// returns before detaching itself, so a pending fit stays subscribed for a later layout
        /// pass.
        /// </summary>
        private bool _skipAutoFit = false;

        #region Events

        /// <summary>
        /// Detaches itself before doing anything else, so each subscription focuses the table and
        /// the row exactly once.
        /// </summary>
        private void FocusSelectedTableAndRow(object sender, EventArgs e)
        {
            TableEditorDataGrid.LayoutUpdated -= FocusSelectedTableAndRow;
            FocusSelectedTable();
            FocusSelectedRow();
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Readonly Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TableEditorView));
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        #endregion

        /// <summary>
        /// Translates the model column's sort direction into the grid column's SortDirection when
        /// columns are generated.
        /// </summary>
        private static readonly IDictionary<SortDirection, ListSortDirection?> SortDirectionMapping = new SafeKeyAccessDictionary<SortDirection, ListSortDirection?>
            {
                {SortDirection.Ascending, ListSortDirection.Ascending},
                {SortDirection.Descending, ListSortDirection.Descending},
            };

        /// <summary>
        /// Enter starts editing only on a cell that itself has focus and whose column has a header.
        /// TryStartEdit marks the key handled only after its editability checks pass, so other
        /// Enter presses keep the grid's default behavior.
        /// </summary>
        private void StartEditOnEnterKeyDown(object sender, KeyEventArgs args)
        {
            try
            {
                // Fetch the selected Cell
                DataGridCellInfo currentCell = TableEditorDataGrid.CurrentCell;

                if (args.Key == Key.Return)
                {
                    var currentCellDependencyObject = GetDataGridCell(currentCell);
                    if (currentCellDependencyObject != null && currentCellDependencyObject.IsFocused && currentCellDependencyObject.Column?.Header != null)
                    {
                        TryStartEdit(currentCellDependencyObject, () => args.Handled = true);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn("Opening cell editing element failed: ", e);
            }
        }

        /// <summary>
        /// The cell content element's Parent is the DataGridCell. When no content has been
        /// generated for the item, null is returned.
        /// </summary>
        private DataGridCell GetDataGridCell(DataGridCellInfo cellInfo)
        {
            var cellContent = cellInfo.Column.GetCellContent(cellInfo.Item);
            if (cellContent != null)
            {
                return ((DataGridCell)cellContent.Parent);
            }
            return null;
        }

        private void FocusSelectedTable()
        {
            FocusSelected(TableSelectionDataGrid);
        }

        private void FocusSelectedRow()
        {
            FocusSelected(TableEditorDataGrid);
        }

        private void FocusCell(String columnName)
        {
            FocusSelected(TableEditorDataGrid, columnName);
        }

        /// <summary>
        /// Names of the system streams in the _Streams table; rows with these names never open an
        /// editor.
        /// </summary>
        private static readonly HashSet<string> ReadOnlyStreamsTableRows = new HashSet<string>
        {
            "\u0005SummaryInformation",
            "\u0005DigitalSignature",
            "\u0005MsiDigitalSignatureEx",
        };

        private void TableEditor_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var table = ((TableEditorViewModel)DataContext).SelectedTable;

            // Each cell (the row's indexer by column name) binds to its Value for display and to its
            // DatabaseObject for the editing control.
            var dataGridColumn = new DataGridMsiDataObjectEditingColumn
            {
                Binding = new Binding("[" + e.PropertyName + "].Value") 
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = DependencyManager.Find<NullValueConverter>()
                },
                Header = e.PropertyName,
                MsiDataObjectPath = new Binding("[" + e.PropertyName + "].DatabaseObject")
            };

            TableEditorColumn actualColumn = table.GetColumn(e.PropertyName);
            if (actualColumn.IsPrimaryKey)
            {
                dataGridColumn.HeaderStyle = Resources["PrimaryKeyHeaderStyle"] as Style;
            }

            dataGridColumn.IsReadOnly = actualColumn.IsReadOnly;
            dataGridColumn.CanUserSort = true;

            // Stream columns cannot be sorted by clicking the header.
            if (typeof(System.IO.Stream).Equals(actualColumn.DataType))
            {
                dataGridColumn.CanUserSort = false;
            }
            // The initial sort arrow comes from the model column. The value binding's trigger is
            // then set to LostFocus, replacing the PropertyChanged given above, so an edited value
            // reaches the row when the cell loses focus.
            dataGridColumn.SortDirection = SortDirectionMapping[actualColumn.SortDirection];

            (dataGridColumn.Binding as Binding).UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;

            // A width stored on the model column is reused; otherwise the column starts at Auto,
            // and a later AutoFitColumns pass settles it.
            if (actualColumn.Width.HasValue)
            {
                dataGridColumn.Width = actualColumn.Width.Value;
            }
            else
            {
                dataGridColumn.Width = DataGridLength.Auto;
            }

            // Every width change is written back to the model column as ActualWidth. The branch
            // above reads that value the next time this table's columns are generated, so fitted
            // or dragged widths persist.
            DependencyPropertyDescriptor.FromProperty(DataGridColumn.WidthProperty, typeof(DataGridColumn))
                .AddValueChanged(dataGridColumn, (o2, e2) =>
                {
                    actualColumn.Width = dataGridColumn.ActualWidth;
                });

            e.Column = dataGridColumn;
        }

        /// <summary>
        /// Sets all columns to Auto, lays them out, then pins each to its measured width; only if
        /// their sum reaches the grid width are wide columns shrunk to a shared limit. Example:
        /// grid 615 wide, columns 50, 100, 300, 400 (sum 850). The limit is (615 − 15) / 4 = 150.
        /// The 50 and 100 columns leave 100 + 50 = 150 unused, split over the two wide ones: 150 +
        /// 75 = 225. Both become 225, for a total of 600.
        /// </summary>
        private void AutoFitColumns(object sender, EventArgs e)
        {
            if (_skipAutoFit)
            {
                return;
            }

            // Detaching here makes every LayoutUpdated subscription a single fit, even though the
            // width changes below trigger further layout passes.
            TableEditorDataGrid.LayoutUpdated -= AutoFitColumns;

            if (DataContext == null || ((TableEditorViewModel)DataContext).SelectedTable == null)
            {
                return;
            }

            // Leads effectively to not using manual widths
            foreach (var dataGridColumn in TableEditorDataGrid.Columns)
            {
                dataGridColumn.Width = DataGridLength.Auto;
            }

            // Forces measurement now, so ActualWidth in the next loop reflects the Auto widths.
            TableEditorDataGrid.UpdateLayout();

            double totalColumnWidth = 0.0;

            foreach (var column in TableEditorDataGrid.Columns)
            {
                totalColumnWidth += column.ActualWidth;
                column.Width = column.ActualWidth;
            }

            // We resize the columns only if their real total size exceeds our estimated view port
            double viewPortSize = TableEditorDataGrid.ActualWidth;
            if (totalColumnWidth >= viewPortSize)
            {
                double maxWidthPerCol = 0;
                maxWidthPerCol = (viewPortSize - PointsOfSafetyForScrollbar) /
                    TableEditorDataGrid.Columns.Count;

                var columnsToResize = TableEditorDataGrid.Columns.Where(x => x.ActualWidth > maxWidthPerCol).ToList();
                var columnsNotToResize = TableEditorDataGrid.Columns.Except(columnsToResize).ToList();

                // Calculate & format each column, that could be assigned (calculated) less than the space it needs
                double spaceToRedistribute = 0;
                foreach (var column in columnsNotToResize)
                {
                    spaceToRedistribute += (maxWidthPerCol - column.ActualWidth);
                }
                maxWidthPerCol += (spaceToRedistribute / columnsToResize.Count);

                // A last column no wider than the raised limit goes back to Auto and leaves the
                // shrink set. Example: a last column of 200, over the first limit of 150 but under
                // the raised 225, is not shrunk.
                var lastColumn = TableEditorDataGrid.Columns.Last();
                if (lastColumn.ActualWidth <= maxWidthPerCol)
                {
                    columnsToResize.Remove(lastColumn);
                    lastColumn.Width = DataGridLength.Auto;
                }

                // Format each column, that was underestimated
                foreach (var dataGridColumn in columnsToResize)
                {
                    dataGridColumn.Width = Math.Round(maxWidthPerCol, 0, MidpointRounding.AwayFromZero);
                }
            }
        }

        /// <summary>
        /// The header text is the column name handed to the view model, which does the ordering. A
        /// click turns unsorted or descending into ascending, and ascending into descending.
        /// </summary>
        private void TableEditor_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // *** Overwrite sorting behavior, because mixed properties & value sorting doesn't work in the default way

            // Prevent default sort configurations
            e.Handled = true;

            // Get RelativeSource Property
            string bindingPath = e.Column.Header.ToString();

            // Apply Sorting
            if (e.Column.SortDirection == null || e.Column.SortDirection == ListSortDirection.Descending)
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
                ((TableEditorViewModel)DataContext).SortAsc(bindingPath);
            }
            else if (e.Column.SortDirection == ListSortDirection.Ascending)
            {
                e.Column.SortDirection = ListSortDirection.Descending;
                ((TableEditorViewModel)DataContext).SortDesc(bindingPath);
            }
        }

        /// <summary>
        /// Hit-tests at the click position and walks up to the enclosing DataGridCell, so a double
        /// click on any element inside a cell counts. Only left double clicks on a cell of a headed
        /// column try to edit.
        /// </summary>
        private void TableEditorDataGrid_PreviewMouseDoubleClick_EditCell(object sender, MouseButtonEventArgs e)
        {
            // This feature starts a cell editing on double click

            try
            {
                var source = VisualTreeHelper.HitTest(TableEditorDataGrid, e.GetPosition(TableEditorDataGrid)).VisualHit;
                var dataGridCell = VisualTreeHelpers.FindAncestor<DataGridCell>(source);
                
                if (e.ChangedButton == MouseButton.Left && dataGridCell != null && dataGridCell.Column?.Header != null)
                {
                    TryStartEdit(dataGridCell, () => e.Handled = true);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Opening cell editing element failed: ", ex);
            }
        }

        /// <summary>
        /// A right click on an unselected row selects it before the context menu opens. With Shift
        /// or Ctrl held the row is added to the selection; otherwise it replaces the selection.
        /// Whenever a row is found, the clicked cell gets focus, whether or not it was already
        /// selected.
        /// </summary>
        private void TableEditorDataGrid_PreviewMouseUp_SelectRowBeforeContextMenuIsOpenend(object sender, MouseButtonEventArgs e)
        {
            // This feature selects row under undergoing context menu event

            if (e.ChangedButton != MouseButton.Right)
            {
                return;
            }

            var source = Mouse.DirectlyOver as DependencyObject;
            if (source == null)
            {
                return;
            }
            var dataGridCell = VisualTreeHelpers.FindAncestor<DataGridCell>(source);
            var selectedDataGridRow = VisualTreeHelpers.FindAncestor<DataGridRow>(source);

            if (dataGridCell != null && selectedDataGridRow != null && !selectedDataGridRow.IsSelected)
            {
                // Deselect other selected nodes if user does select other cell
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ||
                    Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    selectedDataGridRow.IsSelected = true;
                }
                else
                {
                    TableEditorDataGrid.SelectedItems.Clear();
                    selectedDataGridRow.IsSelected = true;
                }

                dataGridCell.Focus();
            }
            else if (dataGridCell != null && selectedDataGridRow != null && selectedDataGridRow.IsSelected)
            {
                dataGridCell.Focus();
            }
        }

        /// <summary>
        /// Shared by table, row and cell focusing. If the selected item has no row container yet,
        /// it is scrolled into view and looked up again; if there is still none, nothing is
        /// focused.
        /// </summary>
        private void FocusSelected(DataGrid dataGrid, string columnName = null)
        {
            object selectedItem = dataGrid.SelectedItem;
            if (selectedItem == null)
            {
                return;
            }

            var row = dataGrid.ItemContainerGenerator.ContainerFromItem(selectedItem) as DataGridRow;
            if (row == null)
            {
                _skipAutoFit = true;
                dataGrid.ScrollIntoView(selectedItem);
                _skipAutoFit = false;
                row = dataGrid.ItemContainerGenerator.ContainerFromItem(selectedItem) as DataGridRow;
            }
            if (row != null)
            {
                DataGridCell cell;
                // With a column name, the cell is found in the editor grid by matching header
                // text; without one, the row's first cell in the given grid is focused.
                if (columnName.IsNotEmpty())
                {
                    int columnIndex = TableEditorDataGrid.Columns.IndexOf(TableEditorDataGrid.Columns.FirstOrDefault(x => x.Header.ToString().Equals(columnName)));
                    cell = VisualTreeHelpers.FindCell(TableEditorDataGrid, row, columnIndex);
                }
                else
                {
                    cell = VisualTreeHelpers.FindCell(dataGrid, row, 0);
                }

                if (cell != null) cell.Focus();
            }
        }

        /// <summary>
        /// Returns without running the callback when there is no cell, no database table, a cell in
        /// Deleted session state, a read-only column, a table that IsEditableTable rejects, or one
        /// of the listed _Streams system rows. The callback marks the triggering input handled.
        /// </summary>
        private void TryStartEdit(DataGridCell dataGridCell, Action editingStartedCallback)
        {
            // The cell is looked up in the row's indexer using the header of the grid's current
            // cell column as the key.
            TableEditorCell cell = ((TableEditorRow)dataGridCell.DataContext)[TableEditorDataGrid.CurrentCell.Column.Header.ToString()];
            if (cell == null || cell.Column.Table.DatabaseTable == null || cell.SessionState == SessionStateEnum.Deleted || cell.Column.IsReadOnly || !IsEditableTable(cell.Column.Table.DatabaseTable))
            {
                return;
            }

            if (cell.Column.Table.TableName == "_Streams" && ReadOnlyStreamsTableRows.Contains(((TableEditorRow)dataGridCell.DataContext)["Name"]?.Value.SafeToString()))
            {
                return;
            }

            // A _Streams value prefixed Binary. or Icon. names a row in the Binary or Icon table.
            // For Binary.Logo the table is Binary and the name is Logo, the text after the
            // 7-character prefix. Instead of opening an editor, the selection jumps to that table
            // and row.
            if (cell.Column.Table.TableName == "_Streams" && (cell.Value.SafeToString().StartsWith("Binary.") || cell.Value.SafeToString().StartsWith("Icon.")))
            {
                // Stream pointer
                if (editingStartedCallback != null) editingStartedCallback();

                string dataTableName = null;
                string name = null;

                if (cell.Value.SafeToString().StartsWith("Binary."))
                {
                    dataTableName = "Binary";
                    name = cell.Value.SafeToString().SafeSubstring(7, cell.Value.SafeToString().Length - 7);
                }
                else if (cell.Value.SafeToString().StartsWith("Icon."))
                {
                    dataTableName = "Icon";
                    name = cell.Value.SafeToString().SafeSubstring(5, cell.Value.SafeToString().Length - 5);
                }

                // An empty name, as in a bare Binary. value, ends here without navigating,
                // although the callback has already run.
                if (!dataTableName.IsNotEmpty() || !name.IsNotEmpty())
                {
                    return;
                }

                // Navigate to the referenced table row
                var table = MsiDatabaseManager.GetDatabase().FindTable(dataTableName);
                // Finds the row by its Name column as a single result, then selects the table and
                // that row's primary key through the view model.
                var row = table.FindRows().Where("Name", name).GetSingleResult();
                var viewModel = TableEditorDataGrid.DataContext as TableEditorViewModel;
                viewModel.SetSelectedTable(table.TableName);
                viewModel.SetSelectedRow(row.PrimaryKey);
                return;
            }

            // Other cells open the editing control for the row's database object; when DatabaseRow
            // is null, null is passed to the manager.
            if (editingStartedCallback != null) editingStartedCallback();

            MsiDataObject msidbObject = ((TableEditorRow)dataGridCell.DataContext).DatabaseRow?[TableEditorDataGrid.CurrentCell.Column.Header.ToString()];
            DependencyManager.Find<DataGridCellEditingControlManager>().ShowMsiDataObjectCEC(dataGridCell, msidbObject);
        }

        /// <summary>
        /// A read-only view makes every table uneditable. Otherwise _Streams and _Storages are
        /// editable whatever IsSystemTable says, and any other system table is not.
        /// </summary>
        private bool IsEditableTable(MsiDataTable table)
        {
            if (IsReadOnly)
            {
                return false;
            }

            return "_Streams".Equals(table.TableName)
                    || "_Storages".Equals(table.TableName)
                    || !table.IsSystemTable;
        }

    }
}
