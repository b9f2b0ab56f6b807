/*
 * Code-behind for the ODBC data source editor, which uses the ODBCDataSourceEditorViewModel
 * returned by DependencyManager as its data context.
 */
using System.Windows.Controls;

using SelraTix.Commons;
using SelraTix.ViewModels;
using SelraTix.UI.ODBC;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for ODBCSourceEditorView.xaml
    /// </summary>
    public partial class ODBCSourceEditorView : UserControl
    {
        public ODBCSourceEditorView()
        {
            this.InitializeComponent();

            this.DataContext = DependencyManager.Find<ODBCDataSourceEditorViewModel>();
        }
    }
}
