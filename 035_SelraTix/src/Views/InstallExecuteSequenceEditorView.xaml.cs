using System.ComponentModel;
using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for InstallExecuteSequenceEditorView.xaml
    /// </summary>
    public partial class InstallExecuteSequenceEditorView : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="InstallExecuteSequenceEditorView" /> class.
        /// </summary>
        public InstallExecuteSequenceEditorView()
        {
            // The data grid field exists only after InitializeComponent, so the sort below must
            // come after it.
            InitializeComponent();
            DataContext = DependencyManager.Find<InstallExecuteSequenceEditorViewModel>();

            // Rows are shown ordered by their Sequence value, lowest first; this sorts the view
            // only and leaves the underlying collection order unchanged.
            installExecuteSequenceEditorDataGrid.Items.SortDescriptions.Add(
                new SortDescription("Sequence", ListSortDirection.Ascending));
        }

        #endregion
    }
}
