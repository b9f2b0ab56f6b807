/*
 * Flyout code-behind whose constructor just loads its XAML layout.
 */
using MahApps.Metro.Controls;

namespace SelraTix.UI.Property
{
    public partial class PropertyEditorFlyout : Flyout
    {
        public PropertyEditorFlyout()
        {
            InitializeComponent();
        }
    }
}
