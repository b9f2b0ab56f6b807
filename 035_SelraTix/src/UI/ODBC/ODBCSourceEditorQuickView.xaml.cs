/*
 * Code-behind for the ODBC source quick view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace SelraTix.UI.ODBC
{
    /// <summary>
    /// Interaction logic for ODBCSourceEditorQuickView.xaml
    /// </summary>
    public partial class ODBCSourceEditorQuickView : UserControl
    {
        public ODBCSourceEditorQuickView()
        {
            InitializeComponent();
        }
    }
}
