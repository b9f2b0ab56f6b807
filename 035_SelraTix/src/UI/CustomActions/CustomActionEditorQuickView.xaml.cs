/*
 * Code-behind for the custom action quick view control, which only loads its XAML content.
 */
using System.Windows.Controls;

namespace SelraTix.UI.CustomActions {
    public partial class CustomActionEditorQuickView : UserControl {
        public CustomActionEditorQuickView() {
            InitializeComponent();
        }
    }
}
