/*
 * Defers building a flyout until it is first wanted. The element watches its own IsOpen value. The
 * first time IsOpen turns true, it adds a new instance of FlyoutType to the main window's flyout
 * list, unless a flyout of exactly that type is already there.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;

using MahApps.Metro.Controls;

using SelraTix.Presentation;

namespace SelraTix.UI
{
    public class LazyFlyout : FrameworkElement
    {
        public LazyFlyout()
        {
            DependencyPropertyDescriptor.FromProperty(IsOpenProperty, typeof(LazyFlyout)).AddValueChanged(this, LoadOnFirstTimeOpen);
        }


        public static readonly DependencyProperty FlyoutTypeProperty = DependencyProperty.Register("FlyoutType", typeof(Type), typeof(LazyFlyout), new FrameworkPropertyMetadata(null));
        public Type FlyoutType {
            get => (Type)this.GetValue(FlyoutTypeProperty);
            set => this.SetValue(FlyoutTypeProperty, value);
        }


        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(Boolean), typeof(LazyFlyout), new FrameworkPropertyMetadata(null));
        public Boolean IsOpen {
            get => (Boolean)this.GetValue(IsOpenProperty);
            set => this.SetValue(IsOpenProperty, value);
        }


        private void LoadOnFirstTimeOpen(object sender,EventArgs e)
        {
            if (!IsOpen) return;

            // The handler is unhooked before the duplicate check, so it does its work only on the
            // first true value, even when a matching flyout already exists.
            DependencyPropertyDescriptor.FromProperty(IsOpenProperty, typeof(LazyFlyout)).RemoveValueChanged(this, LoadOnFirstTimeOpen);
            var window = (MetroWindow)WindowManager.GetMainWindow();
            var containsFlyout = window.Flyouts.Items.OfType<Flyout>().Any(flyout => flyout.GetType() == FlyoutType);
            if (containsFlyout) return;

            // Activator needs FlyoutType to have a public parameterless constructor.
            window.Flyouts.Items.Add(Activator.CreateInstance(FlyoutType));
        }
    }
}
