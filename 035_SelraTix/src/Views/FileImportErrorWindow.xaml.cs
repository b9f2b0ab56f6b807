/*
 * Code-behind for the file import error window that only loads its XAML markup.
 */
using MahApps.Metro.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// FileImportErrorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FileImportErrorWindow : MetroWindow
    {
        public FileImportErrorWindow()
        {
            InitializeComponent();
        }
    }
}
