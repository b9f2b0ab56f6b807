/*
 * User control code-behind that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace SelraTix.UI.ODBC
{
    public partial class ODBCSourceEditorView : UserControl
    {
        public ODBCSourceEditorView()
        {
            InitializeComponent();
        }
    }
}
