using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SelraTix.Commons;
using SelraTix.WPF.Commons;
using SelraTix.ViewModels;
using SelraTix.Presentation;
using SelraTix.AttachedProperties;

namespace SelraTix.Views
{
    /// <summary>
    /// Used by <see cref="DataGrid"/> with a string property that is edited with the default cell editing control
    /// shown by the <see cref="DataGridCellEditingControlManager"/>.
    /// </summary>
    public class DataGridTemplateWithTextBoxEditingColumn : DataGridTemplateColumn
    {
        /// <summary>
        /// Binding to string property to edit.
        /// </summary>
        public Binding Binding { get; set; }

        /// <inheritdoc />
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // Unused result; removing it changes nothing except the ancestor search.
            DataGrid dataGrid = cell.FindAncestor<DataGrid>();

            // The pop-up editor is shown here, while the cell itself keeps its normal display
            // element, so the grid shows no inline editor of its own.
            DependencyManager.Find<DataGridCellEditingControlManager>().ShowDefaultCEC(cell, new DefaultDataGridCECViewModel(dataItem, Binding.Path.Path));

            return GenerateElement(cell, dataItem);
        }
    }
}
