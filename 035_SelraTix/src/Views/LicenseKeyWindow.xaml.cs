/*
 * License key dialog that, after its markup loads, takes the LicenseKeyViewModel resolved through
 * DependencyManager as its data context.
 */
using MahApps.Metro.Controls;

using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
    /// <summary>
    /// LicenseKeyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LicenseKeyWindow : MetroWindow
    {
        public LicenseKeyWindow()
        {
            InitializeComponent();
            DataContext = DependencyManager.Find<LicenseKeyViewModel>();
        }
    }
}
