/*
 * Registers an application-wide handler so every FrameworkElement that receives focus, even when
 * the event was already handled, has its focus visual style cleared.
 */
using System.Windows;

namespace SelraTix.Presentation
{
    public class FocusVisualStyleRemover
    {
        public static void Execute()
        {
            EventManager.RegisterClassHandler(typeof(FrameworkElement), UIElement.GotFocusEvent, new RoutedEventHandler(RemoveFocusVisualStyle), true);
        }

        static void RemoveFocusVisualStyle(object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement).FocusVisualStyle = null;
        }
    }
}
