/*
 * Sizes the window's width to its content when it opens, then switches to manual sizing on
 * activation so later content changes no longer resize it.
 */
using MahApps.Metro.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for SelectDirectoryOrFileFromMsiWindow.xaml
    /// </summary>
    public partial class SelectDirectoryOrFileFromMsiWindow : MetroWindow
    {
        public SelectDirectoryOrFileFromMsiWindow()
        {
            InitializeComponent();

            SizeToContent = System.Windows.SizeToContent.Width;
            Activated += (s, e) =>
            {
                SizeToContent = System.Windows.SizeToContent.Manual;
            };
        }
    }
}
