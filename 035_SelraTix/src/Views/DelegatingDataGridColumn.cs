using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SelraTix.Commons;
using SelraTix.WPF.Commons;

namespace SelraTix.Views
{
    /// <summary>
    /// Used by <see cref="DataGrid"/> to provide functionality that is determined by delegating to something external.
    /// The delegate is a <see cref="DataGridColumn"/> that is determined at runtime by a property on the item provided to the DataGridCell.
    /// If the delegate binding or its path is not set, an exception is thrown.
    /// </summary>
    public class DelegatingDataGridColumn : DataGridTextColumn
    {
        public Binding Delegate { get; set; }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (Delegate != null && Delegate.Path != null && Delegate.Path.Path.IsNotEmpty())
            {
                // The item must expose a public property named by the path that returns a
                // DataGridColumn; if it is missing or null, a null reference is thrown rather than
                // the exception below.
                DataGridColumn delegatedColumn = (DataGridColumn)dataItem.GetType().GetProperty(Delegate.Path.Path).GetValue(dataItem);
                // The column's protected method is called by reflection, because it cannot be
                // reached from outside the column.
                return (FrameworkElement)delegatedColumn.GetType().GetMethod("GenerateEditingElement", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(DataGridCell), typeof(object) }, null).Invoke(delegatedColumn, new object[] { cell, dataItem });
            }
            throw new NotImplementedException("Delegating DataGridColumn is not bound");
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            DataGridCell cell = editingElement.FindAncestor<DataGridCell>();

            if (Delegate != null && Delegate.Path != null && Delegate.Path.Path.IsNotEmpty())
            {
                // Resolved from the cell's DataContext rather than a data item, since this
                // override receives only the editing element.
                DataGridColumn delegatedColumn = (DataGridColumn) cell.DataContext.GetType().GetProperty(Delegate.Path.Path).GetValue(cell.DataContext);
                // The delegate's result is returned as is, since a delegated column's
                // PrepareCellForEdit may return the unedited value rather than an element.
                return delegatedColumn.GetType().GetMethod("PrepareCellForEdit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(FrameworkElement), typeof(RoutedEventArgs) }, null).Invoke(delegatedColumn, new object[] { editingElement, editingEventArgs });
            }
            throw new NotImplementedException("Delegating DataGridColumn is not bound");
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (Delegate != null && Delegate.Path != null && Delegate.Path.Path.IsNotEmpty())
            {
                DataGridColumn delegatedColumn = (DataGridColumn) dataItem.GetType().GetProperty(Delegate.Path.Path).GetValue(dataItem);
                return (FrameworkElement)delegatedColumn.GetType().GetMethod("GenerateElement", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(DataGridCell), typeof(object) }, null).Invoke(delegatedColumn, new object[] { cell, dataItem });
            }
            throw new NotImplementedException("Delegating DataGridColumn is not bound");
        }
    }
}
