using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI
{
    public class FocusVisualStyleRemover
    {
        /// <summary>
        /// Call once at startup, since registering twice would add a second handler.
        /// </summary>
        public static void Execute()
        {
            // Setup the class handler for FrameworkElement.FocusEvent to
            // remove the focus visual style whenever a FrameworkElement gets focus.  
            EventManager.RegisterClassHandler(
                typeof(FrameworkElement),
                UIElement.GotFocusEvent,
                new RoutedEventHandler(RemoveFocusVisualStyle),
                handledEventsToo: true);
        }

        /// <summary>
        /// Runs for every element in the app; the cast holds because the handler is registered only
        /// on FrameworkElement. Setting null also discards any style applied before focus.
        /// </summary>
        private static void RemoveFocusVisualStyle(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement)sender).FocusVisualStyle = null;
        }
    }
}
