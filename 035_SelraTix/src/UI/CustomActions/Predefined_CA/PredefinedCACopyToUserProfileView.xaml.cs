/*
 * Code-behind for the copy-to-user-profile editor view, which only loads its XAML.
 */
using System.Windows.Controls;

namespace SelraTix.UI.CustomActions.Predefined_CA {
    public partial class PredefinedCACopyToUserProfileView : UserControl {
        public PredefinedCACopyToUserProfileView() {
            InitializeComponent();
        }
    }
}
