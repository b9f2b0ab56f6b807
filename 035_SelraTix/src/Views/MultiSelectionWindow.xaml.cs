/*
 * Code-behind for the multi-selection window, which only loads its XAML markup.
 */
using MahApps.Metro.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// MultiSelectionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MultiSelectionWindow : MetroWindow
    {
        public MultiSelectionWindow()
        {
            InitializeComponent();
        }
    }
}
