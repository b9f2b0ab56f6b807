/*
 * Code-behind for the install-driver editor view, which only loads its XAML.
 */
using System.Windows.Controls;

namespace SelraTix.UI.CustomActions.Predefined_CA {
    public partial class PredefinedCAInstallDriverView : UserControl {
        public PredefinedCAInstallDriverView() {
            InitializeComponent();
        }
    }
}
