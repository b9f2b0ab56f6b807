/*
 * Lets a double-click on any row of a DataGrid run a bound command, by wrapping the grid's row
 * style once the grid has loaded.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelraTix.Behaviors
{
    public class DataGridRowDoubleClickBehavior : Behavior<DataGrid>
    {
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(DataGridRowDoubleClickBehavior), null);

        /// <summary>
        /// Attaching only subscribes to Loaded, so the row style is not touched until the grid has
        /// loaded.
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // The wrapper style is added once; later Loaded events leave the RowStyle as it is.
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            // The new style is based on the current RowStyle, so setters already defined for rows
            // stay in effect and only the double-click handler is added.
            Style rowStyle = new Style(typeof(DataGridRow));
            rowStyle.BasedOn = AssociatedObject.RowStyle;
            rowStyle.Setters.Add(
                new EventSetter(
                    Control.MouseDoubleClickEvent,
                    new MouseButtonEventHandler(Row_DoubleClick)
                )
            );
            AssociatedObject.RowStyle = rowStyle;
        }

        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The command is read at click time, so rebinding Command later takes effect; it runs
            // with a null parameter and only when CanExecute(null) returns true.
            ICommand executedCommand = (ICommand)GetValue(CommandProperty);
            if (executedCommand is not null && executedCommand.CanExecute(null))
            {
                executedCommand.Execute(null);
            }

        }
    }
}
