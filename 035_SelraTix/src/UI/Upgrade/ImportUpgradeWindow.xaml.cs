/*
 * Code-behind for two XAML views, a dialog window and a user control, whose constructors only load
 * their markup through InitializeComponent.
 */
namespace SelraTix.UI.Upgrade
{
    using System.Windows;

    using MahApps.Metro.Controls;

    /// <summary>
    /// Interaction logic for ImportUpgradeWindow.xaml
    /// </summary>
    public partial class ImportUpgradeWindow : MetroWindow
    {
        public ImportUpgradeWindow()
        {
            this.InitializeComponent();
        }
    }

    public partial class UpgradeEditorView : System.Windows.Controls.UserControl
    {
        public UpgradeEditorView()
        {
            this.InitializeComponent();
        }
    }
}
