/*
 * Text column that starts editing by opening the default editing window for the current row item
 * and the column binding's path, while the cell keeps its display element.
 */
using System.Windows;
using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.WPF.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
    public class DataGridTextBoxColumn : DataGridTextColumn
    {
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            DataGrid dataGrid = cell.FindAncestor<DataGrid>();

            // The cast throws if Binding is not a Binding.
            DependencyManager.Find<DataGridCellEditingControlManager>().ShowDefaultCEC(cell, new DefaultDataGridCECViewModel(dataGrid.CurrentCell.Item, ((System.Windows.Data.Binding)Binding).Path.Path));

            return GenerateElement(cell, dataItem);
        }
    }
}
