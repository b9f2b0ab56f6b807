using System.Windows.Controls;

namespace MasterWrapper.UI.Uninstallation
{
    /// <summary>
    /// Interaction logic for UninstallationView.xaml
    /// </summary>
    public partial class UninstallationView : UserControl
    {
        public UninstallationView()
        {
            InitializeComponent();
        }
    }
}
