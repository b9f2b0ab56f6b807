/*
 * Code-behind for a custom-action editor flyout bound to a CustomActionsEditorViewModel from
 * DependencyManager. Its closing handler returns keyboard focus to the main window's
 * customActionsEditorDataGrid and then to the first cell of the selected row.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.UI.CustomActions;

namespace SelraTix.Views.Flyouts
{
    public partial class CustomActionEditorFlyout
    {
        public CustomActionEditorFlyout()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<CustomActionsEditorViewModel>();
        }

        private void Flyout_ClosingFinished(object sender, RoutedEventArgs e)
        {
            var dataGrid = TreeHelper.FindChild<DataGrid>(Application.Current.MainWindow, "customActionsEditorDataGrid");
            // Layout is forced first so that row containers exist before ContainerFromItem is
            // asked for one.
            dataGrid.UpdateLayout();
            dataGrid.Focus();

            var selectedItem = dataGrid.SelectedItem;
            if (selectedItem != null)
            {
                // A virtualized row has no container, so the grid scrolls to the item and asks
                // again, and that second lookup may still yield null.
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
