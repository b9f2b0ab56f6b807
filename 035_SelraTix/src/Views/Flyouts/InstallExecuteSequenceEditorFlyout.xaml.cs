/*
 * Code-behind for an install-execute-sequence editor flyout bound to an
 * InstallExecuteSequenceEditorViewModel from DependencyManager. Closing it gives focus to
 * installExecuteSequenceEditorDataGrid in the main window, then to the first cell of any selected
 * row.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.ViewModels;

namespace SelraTix.Views.Flyouts
{
    public partial class InstallExecuteSequenceEditorFlyout
    {
        public InstallExecuteSequenceEditorFlyout()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<InstallExecuteSequenceEditorViewModel>();
        }

        private void Flyout_ClosingFinished(object sender, RoutedEventArgs e)
        {
            var dataGrid = TreeHelper.FindChild<DataGrid>(Application.Current.MainWindow, "installExecuteSequenceEditorDataGrid");
            // Forcing layout makes row containers available before the lookup below.
            dataGrid.UpdateLayout();
            dataGrid.Focus();

            var selectedItem = dataGrid.SelectedItem;
            if (dataGrid.SelectedItem != null)
            {
                // No container means the row is not realized. Scrolling to it and looking again
                // may still fail, and the null check below covers that case.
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
