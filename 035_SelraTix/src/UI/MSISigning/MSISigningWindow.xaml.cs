/*
 * Code-behind for the MahApps signing window. The constructor loads the XAML, and the class
 * declares one attached property.
 */
using System;
using System.Security;
using System.Windows;
using MahApps.Metro.Controls;

namespace SelraTix.UI.MSISigning
{
    /// <summary>
    /// Interaction logic for MSISigningWindow.xaml
    /// </summary>
    public partial class MSISigningWindow : MetroWindow
    {
        /// <summary>
        /// An attached property holding a Func&lt;string&gt;. It is null by default and binds
        /// two-way by default, so a value set on the element flows back to the bound source.
        /// </summary>
        public static readonly DependencyProperty PasswordSupplierProperty =
            DependencyProperty.RegisterAttached("PasswordSupplier", typeof(Func<string>), typeof(MSISigningWindow),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public MSISigningWindow()
        {
            InitializeComponent();
        }
    }
}
