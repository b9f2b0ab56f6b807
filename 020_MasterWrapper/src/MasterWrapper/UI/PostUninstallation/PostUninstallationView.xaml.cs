/*
 * Code-behind that builds the post-uninstallation view's controls from its XAML markup when the
 * control is created.
 */
using System.Windows.Controls;

namespace MasterWrapper.UI.PostUninstallation
{
    /// <summary>
    /// Interaction logic for PostUninstallationView.xaml
    /// </summary>
    public partial class PostUninstallationView : UserControl
    {
        public PostUninstallationView()
        {
            InitializeComponent();
        }
    }
}
