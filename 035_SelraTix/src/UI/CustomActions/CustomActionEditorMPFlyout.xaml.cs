/*
 * A MahApps Flyout whose content is defined in its XAML.
 */
namespace SelraTix.UI.CustomActions {
    using MahApps.Metro.Controls;

    public partial class CustomActionEditorMPFlyout : Flyout {

        public CustomActionEditorMPFlyout() {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
