/*
 * Execute registers a class-wide GotFocus handler on FrameworkElement that runs even for handled
 * events and sets each focused element's FocusVisualStyle to null.
 */
namespace SelraTix.Presentation
{
    using System.Windows;

    public class FocusVisualStyleRemover
    {
        public static void Execute()
        {
            EventManager.RegisterClassHandler(typeof(FrameworkElement), UIElement.GotFocusEvent, new RoutedEventHandler(RemoveFocusVisualStyle), true);
        }

        private static void RemoveFocusVisualStyle(object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement).FocusVisualStyle = null; ;
        }
    }
}
