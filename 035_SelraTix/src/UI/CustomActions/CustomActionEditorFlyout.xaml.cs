/*
 * Code-behind for a MahApps flyout that only loads its XAML-defined content.
 */
using MahApps.Metro.Controls;

namespace SelraTix.UI.CustomActions {
    public partial class CustomActionEditorFlyout : Flyout {
        public CustomActionEditorFlyout() {
            InitializeComponent();
        }
    }
}
