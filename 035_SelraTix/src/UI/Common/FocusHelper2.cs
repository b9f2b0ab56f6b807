/*
 * Two attached booleans keep an element's keyboard focus and a bindable flag in step, in both
 * directions. Turning IsEnabled on hooks IsKeyboardFocusedChanged, so focus changes are copied
 * into IsFocused. Writing IsFocused, for example from a two-way-bound model, moves focus: true
 * focuses the element, and false clears the focused element of its focus scope. During such a
 * write the keyboard-focus hook is detached, so the focus changes it causes are not copied back
 * into IsFocused while the write is in progress.
 */
#region

using System.Windows;
using System.Windows.Input;

#endregion

namespace SelraTix.UI.Common;

public sealed class FocusHelper2
{
    public static readonly DependencyProperty IsEnabledProperty
        = DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(FocusHelper2),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnIsEnabledChanged));

    public static readonly DependencyProperty IsFocusedProperty
        = DependencyProperty.RegisterAttached(
            "IsFocused",
            typeof(bool),
            typeof(FocusHelper2),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnIsFocusedChanged));

    public static bool GetIsEnabled(
        DependencyObject obj)
    {
        return (bool)obj.GetValue(IsEnabledProperty);
    }

    public static void SetIsEnabled(
        DependencyObject obj,
        bool value)
    {
        obj.SetValue(IsEnabledProperty, value);
    }

    public static bool GetIsFocused(
        DependencyObject obj)
    {
        return (bool)obj.GetValue(IsFocusedProperty);
    }

    public static void SetIsFocused(
        DependencyObject obj,
        bool value)
    {
        obj.SetValue(IsFocusedProperty, value);
    }

    private static void OnIsEnabledChanged(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        UIElement uie = (UIElement)d;
        // Setting the same value again raises no change, so repeated true assignments add no extra
        // subscription.
        if ((bool)e.NewValue)
        {
            uie.IsKeyboardFocusedChanged
                += OnIsKeyboardFocusedChanged;
        }
        else
        {
            uie.IsKeyboardFocusedChanged
                -= OnIsKeyboardFocusedChanged;

        }
    }

    private static void OnIsKeyboardFocusedChanged(
        object sender,
        DependencyPropertyChangedEventArgs e)
    {
        // Writing IsFocused here also runs OnIsFocusedChanged. There the element is already
        // keyboard-focused, so it makes no second Focus call.
        SetIsFocused((DependencyObject)sender, (bool)e.NewValue);
    }

    private static void OnIsFocusedChanged(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        UIElement uie = (UIElement)d;
        try
        {
            // Detaching during the write keeps the Focus call or focus clearing below from firing
            // OnIsKeyboardFocusedChanged, which would write IsFocused again.
            uie.IsKeyboardFocusedChanged
                -= OnIsKeyboardFocusedChanged;

            if ((bool)e.NewValue)
            {
                // Focus is only called when the element is not already keyboard-focused. If the
                // call fails, the flag is reset to false.
                if (uie.IsKeyboardFocused == false &&
                    uie.Focus() == false)
                {
                    SetIsFocused(uie, false);
                }
            }
            else
            {
                // Clears logical focus within the element's focus scope.
                FocusManager.SetFocusedElement(
                    FocusManager.GetFocusScope(uie), null);
            }


        }
        finally
        {
            // The handler is removed and then added, so one subscription remains afterwards even
            // if the body throws. This re-attaches the hook whatever IsEnabled holds.
            uie.IsKeyboardFocusedChanged
                += OnIsKeyboardFocusedChanged;
        }
    }
}
