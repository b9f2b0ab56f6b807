/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace SelraTix.UI.MergeModules
{
    /// <summary>
    /// Interaction logic for MergeModuleEditorQuickView.xaml
    /// </summary>
    public partial class MergeModuleEditorQuickView : UserControl
    {
        public MergeModuleEditorQuickView()
        {
            InitializeComponent();
        }
    }
}
