/*
 * Code-behind for a MahApps Flyout bound to a ServiceControlEditorViewModel from
 * DependencyManager. When closing finishes, it returns keyboard focus to the
 * serviceControlEditorDataGrid in the main window. If an item is selected there, it then focuses
 * the first cell of that item's row, scrolling the row into view if needed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using MahApps.Metro.Controls;

using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.UI.ServiceControl;

namespace SelraTix.Views.Flyouts
{
    /// <summary>
    /// Interaction logic for ServiceControlEditorFlyout.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public partial class ServiceControlEditorFlyout : Flyout
    {
        public ServiceControlEditorFlyout()
        {
            this.InitializeComponent();
            this.DataContext = DependencyManager.Find<ServiceControlEditorViewModel>();
        }

        [SuppressMessage("ReSharper", "RedundantAssignment")]
        [SuppressMessage("ReSharper", "RedundantArgumentDefaultValue")]
        private void Flyout_ClosingFinished(object sender, RoutedEventArgs e)
        {
            // The search starts at the main window, so the grid is found even though it lies
            // outside this flyout.
            var dataGrid = MahApps.Metro.Controls.TreeHelper.FindChild<DataGrid>(Application.Current.MainWindow, "serviceControlEditorDataGrid");
            // The layout update runs before the container lookup so generated rows reflect the
            // grid's current state.
            dataGrid.UpdateLayout();
            dataGrid.Focus();

            var selectedItem = dataGrid.SelectedItem;
            if (dataGrid.SelectedItem != null)
            {
                // A null container means the selected item has no row generated right now.
                // Scrolling it into view and asking again covers that case.
                var selectedRow = dataGrid.ItemContainerGenerator.ContainerFromItem(selectedItem) as DataGridRow;
                if (selectedRow == null)
                {
                    dataGrid.ScrollIntoView(selectedItem);
                    selectedRow = dataGrid.ItemContainerGenerator.ContainerFromItem(selectedItem) as DataGridRow;
                }

                if (selectedRow != null)
                {
                    // 0 is the first column. The null-conditional call leaves focus on the grid
                    // when no cell is found.
                    var cell = VisualTreeHelpers.FindCell(dataGrid, selectedRow, 0);
                    cell?.Focus();
                }
            }
        }
    }
}
