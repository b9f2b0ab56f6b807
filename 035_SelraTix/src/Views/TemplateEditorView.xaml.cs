using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for TemplateEditorView.xaml
    /// </summary>
    public partial class TemplateEditorView : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="TemplateEditorView" /> class.
        /// </summary>
        public TemplateEditorView()
        {
            // DataContext is the shared TemplateEditorViewModel from DependencyManager, so edits
            // here affect the same template data seen elsewhere.
            InitializeComponent();
            DataContext = DependencyManager.Find<TemplateEditorViewModel>();
        }

        #endregion
    }
}
