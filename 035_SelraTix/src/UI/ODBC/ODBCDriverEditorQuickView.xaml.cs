/*
 * Code-behind for the ODBC driver quick view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace SelraTix.UI.ODBC
{
    /// <summary>
    /// Interaction logic for ODBCDriverEditorQuickView.xaml
    /// </summary>
    public partial class ODBCDriverEditorQuickView : UserControl
    {
        public ODBCDriverEditorQuickView()
        {
            InitializeComponent();
        }
    }
}
