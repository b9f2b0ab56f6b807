/*
 * Removes the focus rectangle across the application. Execute registers a class handler for
 * GotFocus on every FrameworkElement, even for events already marked handled, and the handler sets
 * the focused element's FocusVisualStyle to null. Each call to Execute registers one more handler.
 */
using System.Windows;

namespace SelraTix.WPF.Commons
{
    public class FocusVisualStyleRemover
    {
        public static void Execute()
        {
            // Remove focus visual style for all controls
            EventManager.RegisterClassHandler(
                typeof(FrameworkElement), FrameworkElement.GotFocusEvent, new RoutedEventHandler(RemoveFocusVisualStyle), true);
        }

        private static void RemoveFocusVisualStyle(object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement)!.FocusVisualStyle = null;
        }
    }
}
