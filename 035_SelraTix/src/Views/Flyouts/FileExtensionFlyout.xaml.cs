/*
 * Code-behind for a file-extension editor flyout bound to a FileExtensionEditorViewModel from
 * DependencyManager. On closing, it focuses the first cell of the selected row in the main
 * window's extensionEditorDataGrid.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.ViewModels;

namespace SelraTix.Views.Flyouts
{
    public partial class FileExtensionFlyout
    {
        public FileExtensionFlyout()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<FileExtensionEditorViewModel>();
        }

        private void Flyout_ClosingFinished(object sender, RoutedEventArgs e)
        {
            var dataGrid = TreeHelper.FindChild<DataGrid>(Application.Current.MainWindow, "extensionEditorDataGrid");
            // Unlike the other grid flyouts here, this one never focuses the grid itself, only the
            // cell found below. Layout is forced first so that row containers are current.
            dataGrid.UpdateLayout();

            var selectedItem = dataGrid.SelectedItem;
            if (selectedItem != null)
            {
                // A row that is off screen may have no container, so it is scrolled into view and
                // fetched again.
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
