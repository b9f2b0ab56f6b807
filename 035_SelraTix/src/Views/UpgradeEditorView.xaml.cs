/*
 * Code-behind for the upgrade editor, which uses the UpgradeEditorViewModel returned by
 * DependencyManager as its data context.
 */
using SelraTix.Commons;
using SelraTix.ViewModels;
using System.Windows.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for UpgradeEditorView.xaml
    /// </summary>
    public partial class UpgradeEditorView : UserControl
    {
        public UpgradeEditorView()
        {
            InitializeComponent();

            DataContext = DependencyManager.Find<UpgradeEditorViewModel>();
        }
    }
}
