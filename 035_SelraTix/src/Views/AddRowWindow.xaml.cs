/*
 * Drives keyboard entry in a row-adding dialog whose grid always targets the second column (index
 * 1) as the editable cell. Committing an edit selects the next row, or focuses the OK button after
 * the last row. Tab and Shift+Tab select the row below or above and focus its column-1 cell,
 * Return opens that cell's editor, and typed text opens the editor with the keystroke included.
 * Each handler starts from the grid's SelectedItem, finds its row container and
 * DataGridCellsPresenter, and scrolls the row into view and searches again when the presenter is
 * not yet realized.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using SelraTix.WPF.Commons;

using MahApps.Metro.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// AddRowWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddRowWindow : MetroWindow
    {
        public AddRowWindow()
        {
            InitializeComponent();

            // The grid takes focus once the window is loaded, so the keyboard handlers below get
            // input without a click first.
            this.Loaded += (o, e) => { this.AddRowDataGrid.Focus(); };

        }

        /// <summary>
        /// Selecting the next row of the datagrid
        /// </summary>
        private void AddRowDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Only committed edits advance the selection; a cancelled edit leaves the row where it
            // is.
            if (e.EditAction == DataGridEditAction.Commit)
            {
                var item = AddRowDataGrid.SelectedItem;                
                var rowContainer = (DataGridRow)AddRowDataGrid.ItemContainerGenerator.ContainerFromItem(item);
                var rowIndex = AddRowDataGrid.ItemContainerGenerator.IndexFromContainer(rowContainer);
               
                // Example with 3 rows: a commit on row 1 selects row 2, while a commit on row 2
                // (Count - 1) focuses OK.
                if (rowIndex < AddRowDataGrid.Items.Count - 1)
                {
                    rowContainer = (DataGridRow)AddRowDataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex + 1);
                    rowContainer.IsSelected = true;
                }
                else
                {
                    this.OkButton.Focus();                    
                }
            }
        }


        /// <summary>
        /// Runs on the window's tunnelling key event, before the grid's own Tab handling, so
        /// row-by-row movement replaces cell-to-cell tabbing.
        /// </summary>
        private void MetroWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                // Shift+Tab is always swallowed, so on row 0 it does nothing and focus stays in
                // the grid.
                e.Handled = true;
                var item = AddRowDataGrid.SelectedItem;
                var dataGridRow = (DataGridRow)AddRowDataGrid.ItemContainerGenerator.ContainerFromItem(item);
                var index = AddRowDataGrid.ItemContainerGenerator.IndexFromContainer(dataGridRow);
                if (index != 0)
                {
                    dataGridRow = (DataGridRow)AddRowDataGrid.ItemContainerGenerator.ContainerFromIndex(--index);
                    dataGridRow.IsSelected = true;
                    // The cells presenter is missing when the row is not realized on screen;
                    // scrolling it into view on column 1 creates it for the second search.
                    var dataGridCellsPresenter = VisualTreeHelpers.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                    if (dataGridCellsPresenter == null)
                    {
                        AddRowDataGrid.ScrollIntoView(dataGridRow, AddRowDataGrid.Columns[1]);
                        dataGridCellsPresenter = VisualTreeHelpers.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                    }
                    var cellContent = (DataGridCell)dataGridCellsPresenter.ItemContainerGenerator.ContainerFromIndex(1);
                    cellContent.Focus();
                }
            }
            else if (e.Key == Key.Tab)
            {
                var item = AddRowDataGrid.SelectedItem;
                var dataGridRow = (DataGridRow)AddRowDataGrid.ItemContainerGenerator.ContainerFromItem(item);
                var index = AddRowDataGrid.ItemContainerGenerator.IndexFromContainer(dataGridRow);

                // Plain Tab is handled only below the last row; with 4 rows, Tab on index 3 falls
                // through to default focus traversal, for example to the buttons.
                if (index < AddRowDataGrid.Items.Count - 1)
                {
                    e.Handled = true;
                    dataGridRow = (DataGridRow)AddRowDataGrid.ItemContainerGenerator.ContainerFromIndex(++index);
                    dataGridRow.IsSelected = true;

                    var dataGridCellsPresenter = VisualTreeHelpers.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                    if (dataGridCellsPresenter == null)
                    {
                        AddRowDataGrid.ScrollIntoView(dataGridRow, AddRowDataGrid.Columns[1]);
                        dataGridCellsPresenter = VisualTreeHelpers.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                    }
                    var cellContent = (DataGridCell)dataGridCellsPresenter.ItemContainerGenerator.ContainerFromIndex(1);
                    cellContent.Focus();
                }
            }


        }
        /// <summary>
        /// Return is swallowed so the grid does not commit and move down; instead the selected
        /// row's column-1 cell gets focus and enters edit mode.
        /// </summary>
        private void AddRowDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                var item = AddRowDataGrid.SelectedItem;
                var dataGridRow = (DataGridRow)AddRowDataGrid.ItemContainerGenerator.ContainerFromItem(item);
                var dataGridCellsPresenter = VisualTreeHelpers.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                if (dataGridCellsPresenter == null)
                {
                    AddRowDataGrid.ScrollIntoView(dataGridRow, AddRowDataGrid.Columns[1]);
                    dataGridCellsPresenter = VisualTreeHelpers.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                }
                var cellContent = (DataGridCell)dataGridCellsPresenter.ItemContainerGenerator.ContainerFromIndex(1);
                cellContent.Focus();

                // BeginEdit acts on the current cell, which the Focus call above has just made the
                // column-1 cell.
                AddRowDataGrid.BeginEdit();
            }
        }
        
        private void AddRowDataGrid_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text is consumed here, unless the editor is already open, and replayed through
            // BeginEdit(e), so the first keystroke lands in the second column's editor rather than
            // the cell that had focus.
            e.Handled = true;
            var item = AddRowDataGrid.SelectedItem;
            var dataGridRow = (DataGridRow)AddRowDataGrid.ItemContainerGenerator.ContainerFromItem(item);
            var dataGridCellsPresenter = VisualTreeHelpers.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
            if (dataGridCellsPresenter == null)
            {
                AddRowDataGrid.ScrollIntoView(dataGridRow, AddRowDataGrid.Columns[1]);
                dataGridCellsPresenter = VisualTreeHelpers.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
            }

            // If the presenter still cannot be found, the input stays handled and the keystroke is
            // dropped.
            if (dataGridCellsPresenter != null)
            {
                var cellContent = (DataGridCell)dataGridCellsPresenter.ItemContainerGenerator.ContainerFromIndex(1);
                if (cellContent != null && cellContent.IsEditing)
                {
                    // The editor is already open, so the text goes straight to it.
                    e.Handled = false;
                    return;
                }
                cellContent.Focus();
                // Passing the text event to BeginEdit lets the newly opened editor receive the
                // typed character.
                AddRowDataGrid.BeginEdit(e);
            }
        }


        
    }
}
