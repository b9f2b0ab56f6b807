/*
 * Code-behind for an ODBC driver editor flyout bound to an ODBCDriverEditorViewModel from
 * DependencyManager. On closing, it focuses ODBCDriverEditorDataGrid in the main window and then
 * the first cell of the selected row. Its combo-box selection handler has an empty body.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.ViewModels;

namespace SelraTix.Views.Flyouts
{
    public partial class ODBCDriverEditorFlyout
    {
        public ODBCDriverEditorFlyout()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<ODBCDriverEditorViewModel>();
        }

        private void Flyout_ClosingFinished(object sender, RoutedEventArgs e)
        {
            var dataGrid = TreeHelper.FindChild<DataGrid>(Application.Current.MainWindow, "ODBCDriverEditorDataGrid");
            dataGrid.UpdateLayout();
            // The grid gets focus first, so focus still lands on the grid when no row is selected
            // or no row container turns up.
            dataGrid.Focus();

            var selectedItem = dataGrid.SelectedItem;
            if (dataGrid.SelectedItem != null)
            {
                if (!(dataGrid.ItemContainerGenerator.ContainerFromItem(selectedItem) is DataGridRow row))
                {
                    dataGrid.ScrollIntoView(selectedItem);
                    row = dataGrid.ItemContainerGenerator.ContainerFromItem(selectedItem) as DataGridRow;
                }
                if (row != null)
                {
                    // Column index 0 picks the leftmost cell, and FindCell may return null, hence
                    // the conditional Focus.
                    var cell = VisualTreeHelpers.FindCell(dataGrid, row, 0);
                    cell?.Focus();
                }
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
