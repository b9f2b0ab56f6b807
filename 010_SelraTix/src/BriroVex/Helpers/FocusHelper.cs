/*
 * Attached bool that moves keyboard focus to an element when a bound model sets it to true. It
 * flips back to false once the element loses focus, or at once when Focus fails, so the model can
 * set it to true again later.
 */
using System;
using System.Windows;

namespace BriroVex.Helpers
{
    public sealed class FocusHelper
    {
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusHelper),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsFocusedPropertyChanged));

        public static bool GetIsFocused(DependencyObject obj) => (bool)obj.GetValue(IsFocusedProperty);
        public static void SetIsFocused(DependencyObject obj, bool value) => obj.SetValue(IsFocusedProperty, value);

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fe = (UIElement)d;

            // Only a change to true acts; a change to false needs no work.
            if ((bool)e.NewValue)
            {
                bool result = fe.Focus();
                if (result)
                {
                    // One-shot handler that removes itself in ResetModel.
                    fe.LostFocus += ResetModel;
                }
                else
                {
                    // A refused focus resets the value straight away, so the binding sees false.
                    SetIsFocused(fe, false);
                }
            }
        }

        private static void ResetModel(object sender, EventArgs e)
        {
            var fe = (UIElement)sender;
            // Detaches before the reset, so each focus request adds at most one live handler.
            fe.LostFocus -= ResetModel;
            SetIsFocused(fe, false);
        }
    }
}
