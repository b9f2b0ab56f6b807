/*
 * Code-behind for the file extension editor view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace SelraTix.UI.FileExtensions {
    public partial class FileExtensionEditorView : UserControl {
        public FileExtensionEditorView() {
            InitializeComponent();
        }
    }
}
