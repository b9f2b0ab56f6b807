/*
 * Lets a DataGrid name a public method on its DataContext to run when a selected row is
 * double-clicked. Each change of the attached string builds one handler. Rows get that handler as
 * the grid loads them and lose it as they unload. The handler reads the name at click time and
 * invokes the method by reflection.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelraTix.AttachedProperties
{
    public sealed class DataGridHelpers
    {
        public static readonly DependencyProperty RowDoubleClickActionProperty =
            DependencyProperty.RegisterAttached("RowDoubleClickAction", typeof(string),
                typeof(DataGridHelpers), new PropertyMetadata(OnRowDoubleClickActionChanged));

        public static string GetRowDoubleClickAction(DataGrid dataGrid)
        {
            return (string) dataGrid.GetValue(RowDoubleClickActionProperty);
        }

        public static void SetRowDoubleClickAction(DataGrid dataGrid, string value)
        {
            dataGrid.SetValue(RowDoubleClickActionProperty, value);
        }

        // Change action all rows call on double click
        private static void OnRowDoubleClickActionChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            DataGrid dataGrid = (DataGrid) d;
            // Rows that are double-clicked while not selected are ignored. GetMethod finds only
            // public methods by this name. Invoke passes no arguments, so the method must take
            // none. An unknown name throws MissingMethodException.
            MouseButtonEventHandler handler = (sender, args) =>
            {
                if (sender is DataGridRow row && row.IsSelected)
                {
                    string actionName = GetRowDoubleClickAction(dataGrid);
                    MethodInfo? action = dataGrid.DataContext.GetType().GetMethod(actionName);
                    if (action == null)
                    {
						throw new MissingMethodException(actionName);
					}
                    action.Invoke(dataGrid.DataContext, null);
                }
            };

            // Loading and Unloading are events of DataGrid
            dataGrid.LoadingRow += (s, e2) =>
            {
                // e2 is DataGridRowEventArgs
                e2.Row.MouseDoubleClick += handler;
            };

            // This removes the same handler instance that the loading lambda from this call
            // attached, so an unloaded row keeps none of this call's handler.
            dataGrid.UnloadingRow += (s, e2) =>
            {
                e2.Row.MouseDoubleClick -= handler;
            };
        }
    }
}
