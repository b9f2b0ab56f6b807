using MahApps.Metro.Controls;

namespace SelraTix.UI.MergeModules
{
    /// <summary>
    /// Interaction logic for MergeModuleEditorFlyout.xaml
    /// </summary>
    public partial class MergeModuleEditorFlyout : Flyout
    {
        /// <summary>
        /// Flyout that hosts the merge module editor inputs.
        /// </summary>
        public MergeModuleEditorFlyout()
        {
            InitializeComponent();
        }
    }
}
