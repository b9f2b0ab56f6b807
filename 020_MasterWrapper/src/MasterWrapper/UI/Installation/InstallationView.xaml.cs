/*
 * Code-behind that only loads the view's markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace MasterWrapper.UI.Installation
{
    public partial class InstallationView : UserControl
    {
        public InstallationView()
        {
            InitializeComponent();
        }
    }
}
