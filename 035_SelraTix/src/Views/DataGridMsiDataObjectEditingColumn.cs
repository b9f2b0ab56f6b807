/*
 * Grid column whose cells are edited in a separate window over the cell rather than in place. The
 * editing element is the normal display element, and PrepareCellForEdit binds the cell's data
 * object path, reads the data object and asks the manager to show the editing window only when the
 * column is writable and the table is editable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using SelraTix.AttachedProperties;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.WPF.Commons;

namespace SelraTix.Views
{
    public class DataGridMsiDataObjectEditingColumn : DataGridTextColumn
    {
        public Binding MsiDataObjectPath { get; set; }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            string inputText = null;
            // Typed text that started the edit is passed to the editing window; for any other
            // trigger it stays null.
            if (editingEventArgs is TextCompositionEventArgs compositionEvent)
            {
                inputText = compositionEvent.Text;
            }

            DataGridCell cell = editingElement.FindAncestor<DataGridCell>();

            // The path is bound on the cell before the data object is read from that cell below.
            BindingOperations.SetBinding(cell, DataGridCellPropertyExtensions.MsiDataObjectPath, MsiDataObjectPath);

            _ = cell.FindAncestor<DataGrid>();
            MsiDataObject dataObject = cell.GetMsiDataObject();
            if (dataObject != null && !dataObject.Column.IsReadOnly && IsEditableTable(dataObject.Table))
            {
                DependencyManager.Find<DataGridCellEditingControlManager>().ShowMsiDataObjectCEC(cell, dataObject, inputText);
            }

            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }

        /// <summary>
        /// A system table counts as editable only when it is named _Streams or _Storages; every
        /// non-system table is editable.
        /// </summary>
        private bool IsEditableTable(MsiDataTable table)
        {
            return "_Streams".Equals(table.TableName) || "_Storages".Equals(table.TableName) || !table.IsSystemTable;
        }
    }
}
