/*
 * Hosts the license key view, with a LicenseKeyViewModel from DependencyManager as its binding
 * source.
 */
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.Commons.Config;
using SelraTix.Licensing;
using SelraTix.Logging;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using System.Windows;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for LicenseKeyWindow.xaml
    /// </summary>
    public partial class LicenseKeyWindow : MetroWindow
    {
        public LicenseKeyWindow()
        {
            InitializeComponent();

            // Set after InitializeComponent, so the XAML's bindings resolve against this context
            // once it is assigned.
            this.DataContext = DependencyManager.Find<LicenseKeyViewModel>();
        }
    }
}
