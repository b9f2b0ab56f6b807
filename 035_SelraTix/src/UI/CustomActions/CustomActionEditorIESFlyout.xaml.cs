/*
 * Code-behind for a MahApps Flyout. Its constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using MahApps.Metro.Controls;

namespace SelraTix.UI.CustomActions
{
    /// <summary>
    /// Interaction logic for CustomActionEditorIESFlyout.xaml
    /// </summary>
    public partial class CustomActionEditorIESFlyout : Flyout
    {
        public CustomActionEditorIESFlyout()
        {
            InitializeComponent();
        }
    }
}
