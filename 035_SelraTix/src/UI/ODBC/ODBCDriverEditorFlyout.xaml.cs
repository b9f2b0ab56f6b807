using System.Linq;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using SelraTix.Commons;

namespace SelraTix.UI.ODBC
{
    public partial class ODBCDriverEditorFlyout : Flyout
    {
        /// <summary>
        /// Flyout shell for the ODBC driver editor; only loads its XAML.
        /// </summary>
        public ODBCDriverEditorFlyout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// RemoveAttribute deletes the attributes of SelectedEditedModelAttributes: the rows
        /// selected in the attribute list.
        /// </summary>
        private void OnAttributesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is ODBCDriverEditorViewModel viewModel)
            {
                viewModel.SelectedEditedModelAttributes = ((DataGrid)sender).SelectedItems.OfType<ODBCAttributeEditorModel>().ToList();
            }
        }
    }
}
