using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;
using SelraTix.UI.FileEditor;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for FileEditorGroupBox.xaml
    /// </summary>
    public partial class FileEditorGroupBox : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="FileEditorGroupBox" /> class.
        /// </summary>
        public FileEditorGroupBox()
        {
            // The view model is looked up from the shared DependencyManager rather than created
            // here, so every instance of this group box edits the same file data.
            InitializeComponent();
            DataContext = DependencyManager.Find<FileEditorViewModel>();
        }

        #endregion
    }
}
