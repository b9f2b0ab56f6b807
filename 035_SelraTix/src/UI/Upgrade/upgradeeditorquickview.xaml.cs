using System.Windows.Controls;

namespace SelraTix.UI.Upgrade
{
  /// <summary>
  /// Interaction logic for UpgradeEditorQuickView.xaml
  /// </summary>
  public partial class UpgradeEditorQuickView : UserControl
  {
    public UpgradeEditorQuickView()
    {
      InitializeComponent();
    }
  }
}
