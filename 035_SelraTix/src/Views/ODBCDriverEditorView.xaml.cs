using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for ODBCDriverEditorView.xaml
    /// </summary>
    public partial class ODBCDriverEditorView : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="ODBCDriverEditorView" /> class.
        /// </summary>
        public ODBCDriverEditorView()
        {
            // Bound to the shared ODBC driver view model from DependencyManager; a new instance
            // would not see the package's existing driver entries.
            InitializeComponent();
            DataContext = DependencyManager.Find<ODBCDriverEditorViewModel>();
        }

        #endregion
    }
}
