/*
 * Exposes a PasswordBox's SecurePassword as a bindable attached property. Setting Attach to true
 * subscribes to PasswordChanged, and setting it to false unsubscribes. Each password change then
 * copies the box's SecureString into SecurePassword. Nothing here pushes a SecurePassword value
 * back into the box, so data flows from the box outward only. IsUpdating is raised only for the
 * duration of that copy.
 */
using System.Windows;
using System.Windows.Controls;
using System.Security;

namespace SelraTix.AttachedProperties
{
    public static class PasswordBoxProperties
    {
        public static readonly DependencyProperty Attach = DependencyProperty.RegisterAttached(
            "Attach", typeof(bool), typeof(PasswordBoxProperties), new PropertyMetadata(false, OnAttached));

        /// <summary>
        /// Two-way by default, so a binding written without a Mode still updates its source.
        /// </summary>
        public static readonly DependencyProperty SecurePassword = DependencyProperty.RegisterAttached(
            "SecurePassword", typeof(SecureString),
            typeof(PasswordBoxProperties), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private static readonly DependencyProperty IsUpdating = DependencyProperty.RegisterAttached(
            "IsUpdating", typeof(bool), typeof(PasswordBoxProperties), new PropertyMetadata(false));


        public static bool GetAttach(DependencyObject dp)
        {
            return (bool) dp.GetValue(Attach);
        }

        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(Attach, value);
        }

        public static SecureString GetSecurePassword(DependencyObject dp)
        {
            return (SecureString) dp.GetValue(SecurePassword);
        }

        public static void SetSecurePassword(DependencyObject dp, SecureString value)
        {
            dp.SetValue(SecurePassword, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool) dp.GetValue(IsUpdating);
        }

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdating, value);
        }

        /// <summary>
        /// WPF calls this only when Attach actually changes. Setting true twice therefore adds no
        /// second subscription, and true to false removes the only one.
        /// </summary>
        private static void OnAttached(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            if (dp is not PasswordBox passwordBox)
            {
                return;
            }

            bool oldAttach = (bool) e.OldValue;
            bool newAttach = (bool) e.NewValue;
            if (oldAttach)
            {
                passwordBox.PasswordChanged -= HandlePasswordChanged;
            }
            if (newAttach)
            {
                passwordBox.PasswordChanged += HandlePasswordChanged;
            }
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            // The handler is only subscribed on PasswordBox instances, so the cast succeeds. The
            // null-forgiving operators only silence compiler warnings.
            PasswordBox? passwordBox = sender as PasswordBox;

            // The finally block clears IsUpdating even if assigning SecurePassword throws, for
            // example from a bound source setter.
            try
            {
                SetIsUpdating(passwordBox!, true);
                SetSecurePassword(passwordBox!, passwordBox!.SecurePassword);
            }
            finally
            {
                SetIsUpdating(passwordBox!, false);
            }
        }
    }
}
