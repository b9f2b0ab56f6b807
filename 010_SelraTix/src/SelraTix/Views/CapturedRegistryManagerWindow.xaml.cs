/*
 * Makes a right click select the tree item or grid row it lands on.
 */
using MahApps.Metro.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for CapturedRegistryManagerWindow.xaml
    /// </summary>
    public partial class CapturedRegistryManagerWindow : MetroWindow
    {
        public CapturedRegistryManagerWindow()
        {
            InitializeComponent();
        }

        private void TreeViewItem_RightMouseDown(object sender, MouseButtonEventArgs e)
        {
            var treeViewItem = (TreeViewItem)sender;

            treeViewItem.IsSelected = true;
            // Handled stops bubbling, so enclosing tree items sharing this handler don't take the
            // selection instead.
            e.Handled = true;
        }

        private void DataGridRow_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var row = (DataGridRow)sender;

            // The preview event is left unhandled, so the grid still processes the click.
            row.IsSelected = true;
        }
    }
}
