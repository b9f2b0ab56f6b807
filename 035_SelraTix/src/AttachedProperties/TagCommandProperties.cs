using System.Windows;
using System.Windows.Input;

namespace SelraTix.AttachedProperties
{
    /// <summary>
    /// Runs the command held in a control's Tag (such as an edited model's commit command) when the
    /// routed event set here reaches the control, e.g. UIElement.LostFocusEvent or
    /// Binding.SourceUpdatedEvent.
    /// </summary>
    public static class TagCommandProperties
    {
        public static readonly DependencyProperty ExecuteOn = DependencyProperty.RegisterAttached("ExecuteOn",
            typeof(RoutedEvent),
            typeof(TagCommandProperties),
            new PropertyMetadata(OnExecuteOnChanged));

        public static RoutedEvent GetExecuteOn(DependencyObject d)
        {
            return (RoutedEvent) d.GetValue(ExecuteOn);
        }

        public static void SetExecuteOn(DependencyObject d, RoutedEvent value)
        {
            d.SetValue(ExecuteOn, value);
        }

        private static void OnExecuteOnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element)
            {
                return;
            }
            if (e.OldValue is RoutedEvent oldEvent)
            {
                element.RemoveHandler(oldEvent, new RoutedEventHandler(ExecuteTagCommand));
            }
            if (e.NewValue is RoutedEvent newEvent)
            {
                element.AddHandler(newEvent, new RoutedEventHandler(ExecuteTagCommand));
            }
        }

        private static void ExecuteTagCommand(object sender, RoutedEventArgs e)
        {
            ((sender as FrameworkElement)?.Tag as ICommand)?.Execute(null);
        }
    }
}
