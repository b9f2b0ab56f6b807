using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for FileExtensionEditorView.xaml
    /// </summary>
    public partial class FileExtensionEditorView : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="FileExtensionEditorView" /> class.
        /// </summary>
        public FileExtensionEditorView()
        {
            // DataContext is the shared FileExtensionEditorViewModel from DependencyManager, so
            // file type entries stay in sync with the package data.
            InitializeComponent();
            DataContext = DependencyManager.Find<FileExtensionEditorViewModel>();
        }

        #endregion
    }
}
