using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for EnvironmentVariablesEditorView.xaml
    /// </summary>
    public partial class EnvironmentVariablesEditorView : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="EnvironmentVariablesEditorView" /> class.
        /// </summary>
        public EnvironmentVariablesEditorView()
        {
            // Bound to the shared environment variables view model from DependencyManager rather
            // than a private copy.
            InitializeComponent();
            DataContext = DependencyManager.Find<EnvironmentVariablesEditorViewModel>();
        }

        #endregion
    }
}
