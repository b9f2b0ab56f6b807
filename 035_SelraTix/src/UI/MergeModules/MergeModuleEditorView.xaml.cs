using System.Windows.Controls;

namespace SelraTix.UI.MergeModules
{
    /// <summary>
    /// The merge module editor's view. It was missing from the code (only XAML named it) and is
    /// written for the advanced editor, which shows it.
    /// </summary>
    public partial class MergeModuleEditorView : UserControl
    {
        public MergeModuleEditorView()
        {
            InitializeComponent();
        }
    }
}
