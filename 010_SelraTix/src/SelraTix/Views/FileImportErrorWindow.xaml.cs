using MahApps.Metro.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for FileImportErrorWindow.xaml
    /// </summary>
    public partial class FileImportErrorWindow : MetroWindow
    {
        /// <summary>
        /// The error list is shown through the FileAddErrorDataGrid declared in the markup.
        /// </summary>
        public FileImportErrorWindow()
        {
            InitializeComponent();
        }
    }
}
