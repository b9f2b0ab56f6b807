/*
 * Code-behind for an ODBC data source editor flyout bound to an ODBCDataSourceEditorViewModel from
 * DependencyManager. On closing, it focuses ODBCDataSourceEditorDataGrid in the main window and
 * then the first cell of the selected row.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.UI.ODBC;

namespace SelraTix.Views.Flyouts
{
    public partial class ODBCSourceEditorFlyout
    {
        public ODBCSourceEditorFlyout()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<ODBCDataSourceEditorViewModel>();
        }

        private void Flyout_ClosingFinished(object sender, RoutedEventArgs e)
        {
            var dataGrid = TreeHelper.FindChild<DataGrid>(Application.Current.MainWindow, "ODBCDataSourceEditorDataGrid");
            // Layout is updated before the container lookup so that generated rows match the
            // grid's current state.
            dataGrid.UpdateLayout();
            dataGrid.Focus();

            var selectedItem = dataGrid.SelectedItem;
            if (dataGrid.SelectedItem != null)
            {
                // If the selected row is not realized, the grid scrolls to it and retries the
                // lookup once.
                if (!(dataGrid.ItemContainerGenerator.ContainerFromItem(selectedItem) is DataGridRow row))
                {
                    dataGrid.ScrollIntoView(selectedItem);
                    row = dataGrid.ItemContainerGenerator.ContainerFromItem(selectedItem) as DataGridRow;
                }
                if (row != null)
                {
                    var cell = VisualTreeHelpers.FindCell(dataGrid, row, 0);
                    cell?.Focus();
                }
            }
        }
    }
}
