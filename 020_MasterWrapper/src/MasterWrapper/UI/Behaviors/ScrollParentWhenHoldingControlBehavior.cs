using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using SelraTix.WinUI.Commons;
using Microsoft.UI.Xaml.Input;
using Windows.System;

namespace MasterWrapper.UI.Behaviors;

/// <summary>
/// Overrides the control's scroll behavior to allow bubbling to the parent ScrollViewer when holding down the Ctrl key.
/// </summary>
/// <example>
/// <code lang="cs">
/// &lt;ComboBox
///     x:Name="ComboBox"
///     SelectedIndex="0"
///     HorizontalAlignment="Stretch"
///     ItemsSource="{x:Bind ViewModel.ProjectTemplates, Mode=OneWay}"
///     x:DefaultBindMode="OneWay"&gt;
///     &lt;interactivity:Interaction.Behaviors&gt;
///         &lt;interactivity:BehaviorCollection&gt;
///             &lt;behaviors:ScrollParentWhenHoldingControlBehavior /&gt;
///             &lt;interactions:DataTriggerBehavior
///                 Binding="{x:Bind ViewModel.ProjectTemplates.Count, Mode=OneWay}"
///                 Value="1"
///                 ComparisonCondition="LessThan"&gt;
///                 &lt;behaviors:FocusControlAction TargetObject="{x:Bind ComboBox}" /&gt;
///             &lt;/interactions:DataTriggerBehavior&gt;
///         &lt;/interactivity:BehaviorCollection&gt;
///     &lt;/interactivity:Interaction.Behaviors&gt;
/// &lt;/ComboBox&gt;
/// </code>
/// </example>
internal class ScrollParentWhenHoldingControlBehavior : Microsoft.Xaml.Interactivity.Behavior<UIElement>
{
    /// <summary>
    /// Static so the same handler can be attached to and detached from any element.
    /// </summary>
    public static void OnPointerWheelChanged(object sender, PointerRoutedEventArgs e)
    {
        // Requires exactly Ctrl; Ctrl combined with another modifier falls through to the
        // control's own scrolling.
        if (e.KeyModifiers != VirtualKeyModifiers.Control)
        {
            return;
        }

        if (sender is not DependencyObject dependencyObject)
        {
            return;
        }

        // Marked handled before the ScrollViewer search, so with Ctrl held the control itself
        // never scrolls, even when no ScrollViewer is found.
        e.Handled = true;

        var scrollViewer = (dependencyObject as ScrollViewer) ?? dependencyObject.FindAncestor<ScrollViewer>();
        if (scrollViewer != null)
        {
            var mouseWheelDelta = e.GetCurrentPoint(scrollViewer).Properties.MouseWheelDelta;
            // Shrinks each wheel step by 25 toward zero, for example a delta of 120 scrolls 95 and
            // -120 scrolls -95.
            mouseWheelDelta = mouseWheelDelta > 0 ? mouseWheelDelta - 25 : mouseWheelDelta + 25;
            // A positive delta (wheel away from the user) lowers the offset, scrolling up.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - mouseWheelDelta);
        }
    }

    protected override void OnAttached()
    {
        AssociatedObject.PointerWheelChanged += OnPointerWheelChanged;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.PointerWheelChanged -= OnPointerWheelChanged;
    }
}
