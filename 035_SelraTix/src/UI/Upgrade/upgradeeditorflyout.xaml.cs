using System.Windows;

namespace SelraTix.UI.Upgrade
{
  /// <summary>
  /// Interaction logic for UpgradeEditorFlyout.xaml
  /// </summary>
  public partial class UpgradeEditorFlyout
  {
    public UpgradeEditorFlyout()
    {
      InitializeComponent();
    }
  }
}
