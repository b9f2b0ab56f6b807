/*
 * Attached boolean that asks for focus when set to true. A successful Focus call hooks LostFocus,
 * so that leaving the element writes false back through the two-way binding. A failed Focus call
 * writes false at once. Setting the property to false does nothing else.
 */
#region

using System;
using System.Windows;

#endregion

namespace SelraTix.UI.Common;

public sealed class FocusHelper
{
    public static readonly DependencyProperty IsFocusedProperty =
        DependencyProperty.RegisterAttached(
            "IsFocused", typeof(bool), typeof(FocusHelper),
            new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnIsFocusedPropertyChanged));

    public static bool GetIsFocused(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsFocusedProperty);
    }

    public static void SetIsFocused(DependencyObject obj, bool value)
    {
        obj.SetValue(IsFocusedProperty, value);
    }

    private static void OnIsFocusedPropertyChanged(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        UIElement uie = (UIElement)d;

        if (e.NewValue is bool to)
        {
            if (to)
            {
                if (uie.Focus())
                {
                    // Each successful focus request adds one LostFocus subscription, and
                    // ResetModel removes it again.
                    uie.LostFocus += ResetModel;
                }
                else
                {
                    // Reverts the flag so that the bound source does not stay true while the
                    // element lacks focus.
                    SetIsFocused(uie, false);
                }
            }
        }
    }

    private static void ResetModel(
        object sender,
        EventArgs e)
    {
        UIElement uie = (UIElement)sender;
        // Unsubscribes first so the reset runs once per focus request. The false written next only
        // re-enters OnIsFocusedPropertyChanged, which ignores false.
        uie.LostFocus -= ResetModel;
        SetIsFocused(uie, false);
    }
}
