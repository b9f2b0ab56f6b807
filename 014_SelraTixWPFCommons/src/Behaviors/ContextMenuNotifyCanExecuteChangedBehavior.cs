/*
 * When the attached ContextMenu opens, raises CanExecuteChanged for the command of each direct
 * MenuItem child, so those items re-query whether they can run. It reads the event's non-public
 * backing field by reflection and calls each subscribed handler with the command as sender and
 * empty event args.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.WPF.Commons.Behaviors
{
    public class ContextMenuNotifyCanExecuteChangedBehavior : Behavior<ContextMenu>
    {
        protected override void OnAttached()
        {
            this.AssociatedObject.Opened += this.AssociatedObject_Opened;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Opened -= this.AssociatedObject_Opened;
        }

        private void AssociatedObject_Opened(object sender, RoutedEventArgs e)
        {
            foreach (var child in this.AssociatedObject.Items.OfType<MenuItem>())
            {
                var command = child.Command;
                
                // The lookup only finds a field named CanExecuteChanged declared on the command's
                // runtime type; when none exists, the value is null and the item is skipped.
                var canExecuteChangedField = command?.GetType().GetField("CanExecuteChanged", BindingFlags.NonPublic | BindingFlags.Instance);
                
                var canExecute = canExecuteChangedField?.GetValue(command) as MulticastDelegate;

                // Each subscriber in the invocation list is invoked on its own target with the
                // command as sender.
                canExecute?.GetInvocationList().ToList().ForEach(x => x.Method.Invoke(x.Target, new object[] { command, EventArgs.Empty }));
            }
        }
    }
}
