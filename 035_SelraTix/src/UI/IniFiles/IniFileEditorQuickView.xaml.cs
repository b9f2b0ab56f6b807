/*
 * Code-behind for the INI file quick view control; it only loads its XAML.
 */
namespace SelraTix.UI.IniFiles {
    public partial class IniFileEditorQuickView : System.Windows.Controls.UserControl {
        public IniFileEditorQuickView() {
            InitializeComponent();
        }
    }
}
