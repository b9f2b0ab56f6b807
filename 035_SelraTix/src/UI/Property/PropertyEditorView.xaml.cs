/*
 * User control code-behind that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace SelraTix.UI.Property
{
    public partial class PropertyEditorView : UserControl
    {
        public PropertyEditorView()
        {
            InitializeComponent();
        }
    }
}
