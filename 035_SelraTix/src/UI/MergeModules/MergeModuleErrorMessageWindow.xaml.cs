/*
 * Code-behind for the MahApps window that shows merge conflicts; it only loads its XAML layout.
 */
using MahApps.Metro.Controls;

namespace SelraTix.UI.MergeModules
{
    /// <summary>
    /// Interaction logic for MergeModuleErrorMessageWindow.xaml
    /// </summary>
    public partial class MergeModuleErrorMessageWindow : MetroWindow
    {
        public MergeModuleErrorMessageWindow()
        {
            InitializeComponent();
        }
    }
}
