/*
 * Lets XAML name the dependency property of an element whose binding should push its value to the
 * source when the element loses focus. Setting the attached value to a property subscribes to
 * LostFocus, and setting it back to null unsubscribes. On focus loss the handler sends the pending
 * value, if there is one.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.AttachedProperties
{
    /// <summary>
    /// This class allows for specifying a dependency property that must be updated when the control loses focus
    /// </summary>
    public sealed class BindingProperties
    {
        public static readonly DependencyProperty UpdateSourceOnLostFocus = DependencyProperty.RegisterAttached("UpdateSourceOnLostFocus",
            typeof(DependencyProperty),
            typeof(BindingProperties),
            new PropertyMetadata(new PropertyChangedCallback(OnUpdateSourceOnLostFocus)));

        public static DependencyProperty GetUpdateSourceOnLostFocus(DependencyObject d)
        {
            return (DependencyProperty) d.GetValue(UpdateSourceOnLostFocus);
        }

        public static void SetUpdateSourceOnLostFocus(DependencyObject d, DependencyProperty value)
        {
            d.SetValue(UpdateSourceOnLostFocus, value);
        }

        /// <summary>
        /// Elements that are not FrameworkElements are ignored, because only they expose LostFocus
        /// and GetBindingExpression here.
        /// </summary>
        private static void OnUpdateSourceOnLostFocus(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FrameworkElement frameworkElement)
            {
                return;
            }
            if (GetUpdateSourceOnLostFocus(d) != null)
            {
                frameworkElement.LostFocus += OnLostFocus;
            }
            else
            {
                frameworkElement.LostFocus -= OnLostFocus;
            }
        }

        private static void OnLostFocus(object? sender, RoutedEventArgs e)
        {
            FrameworkElement frameworkElement = (FrameworkElement) sender!;
            // The named property is read at each focus loss, so the handler always uses the
            // current attached value.
            DependencyProperty dependencyProperty = GetUpdateSourceOnLostFocus(frameworkElement);

            var binding = frameworkElement.GetBindingExpression(dependencyProperty);
            // The binding expression is null when the named property is not bound. IsDirty is true
            // only when the target holds a change not yet written to the source, so an unchanged
            // value is never pushed.
            if (binding != null && binding.IsDirty)
            {
                frameworkElement.GetBindingExpression(dependencyProperty).UpdateSource();
            }
        }
    }
}
