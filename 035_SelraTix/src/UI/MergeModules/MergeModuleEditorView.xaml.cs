using System.Windows.Controls;

namespace SelraTix.UI.MergeModules
{
    /// <summary>
    /// The merge module editor's view.
    /// </summary>
    public partial class MergeModuleEditorView : UserControl
    {
        public MergeModuleEditorView()
        {
            InitializeComponent();
        }
    }
}
