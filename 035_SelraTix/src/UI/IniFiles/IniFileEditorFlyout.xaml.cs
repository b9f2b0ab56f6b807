/*
 * Code-behind for the INI file editor flyout; it only loads its XAML.
 */
namespace SelraTix.UI.IniFiles {
    public partial class IniFileEditorFlyout : MahApps.Metro.Controls.Flyout {
        public IniFileEditorFlyout() {
            InitializeComponent();
        }
    }
}
