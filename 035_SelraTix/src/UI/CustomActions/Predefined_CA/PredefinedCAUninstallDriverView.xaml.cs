/*
 * Code-behind for the uninstall-driver editor view, which only loads its XAML.
 */
using System.Windows.Controls;

namespace SelraTix.UI.CustomActions.Predefined_CA {
    public partial class PredefinedCAUninstallDriverView : UserControl {
        public PredefinedCAUninstallDriverView() {
            InitializeComponent();
        }
    }
}
