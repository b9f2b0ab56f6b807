/*
 * Declares an attached ValidationContext property that any element can carry; it is registered as
 * object with no change callback, so it only stores a value for whatever reads it, and the
 * accessors expose it as string.
 */
using System.Windows;

namespace SelraTix.WPF.Commons.Validation
{
    public sealed class ValidationHelpers
    {
        public static readonly DependencyProperty ValidationContextProperty =
            DependencyProperty.RegisterAttached("ValidationContext", typeof(object), typeof(ValidationHelpers));

        public static string GetValidationContext(DependencyObject dp)
        {
            return (string)dp.GetValue(ValidationContextProperty);
        }

        public static void SetValidationContext(DependencyObject dp, string value)
        {
            dp.SetValue(ValidationContextProperty, value);
        }
    }
}
