/*
 * User control code-behind; its constructor only loads the layout from XAML.
 */
using System.Windows.Controls;

namespace SelraTix.UI.Property
{
    public partial class PropertyEditorQuickView : UserControl
    {
        public PropertyEditorQuickView()
        {
            InitializeComponent();
        }
    }
}
