using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.WPF.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
    /// <summary>
    /// Used by <see cref="DataGrid"/> with a string property whose value is selected from a bound list
    /// in the combo box cell editing control shown by the <see cref="DataGridCellEditingControlManager"/>.
    /// </summary>
    public class DataGridComboBoxColumn : DataGridTextColumn
    {
        /// <summary>
        /// List of bindings to populate the <see cref="ComboBox"/>.
        /// </summary>
        public Binding ItemsSource { get; set; }

        /// <inheritdoc />
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            DataGrid dataGrid = cell.FindAncestor<DataGrid>();

            // The item comes from the grid's current cell, not from dataItem. Both Binding and
            // ItemsSource must be plain Bindings with paths; their path strings, not the bindings,
            // go to the view model.
            DependencyManager.Find<DataGridCellEditingControlManager>().ShowComboBoxCEC(cell, new DataGridComboBoxCECViewModel(dataGrid.CurrentCell.Item, ((System.Windows.Data.Binding)Binding).Path.Path, ItemsSource.Path.Path));

            return GenerateElement(cell, dataItem);
        }
    }
}
