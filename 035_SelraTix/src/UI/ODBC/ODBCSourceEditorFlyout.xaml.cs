using System.Linq;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace SelraTix.UI.ODBC
{
    public partial class ODBCSourceEditorFlyout : Flyout
    {

        /// <summary>
        /// Flyout of the ODBC source editor; passes the attribute list's selection to the view model.
        /// </summary>
        public ODBCSourceEditorFlyout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// RemoveAttribute deletes the attributes of SelectedEditedModelAttributes: the rows
        /// selected in the attribute list.
        /// </summary>
        private void OnAttributesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is ODBCDataSourceEditorViewModel viewModel)
            {
                viewModel.SelectedEditedModelAttributes.Clear();
                viewModel.SelectedEditedModelAttributes.AddRange(((DataGrid)sender).SelectedItems.OfType<ODBCSourceAttributeModel>());
            }
        }
    }
}
