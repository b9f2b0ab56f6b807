using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace SelraTix.UI.ODBC
{
    public partial class ODBCSourceEditorFlyout : Flyout
    {

        /// <summary>
        /// Flyout shell for the ODBC source editor; only loads its XAML.
        /// </summary>
        public ODBCSourceEditorFlyout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The model writes the name and the component only through its commit commands (queued
        /// until a new data source is inserted); the field's Tag holds that command, run when the
        /// field is left.
        /// </summary>
        private void CommitOnLostFocus(object sender, RoutedEventArgs e)
        {
            ((sender as FrameworkElement)?.Tag as ICommand)?.Execute(null);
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
