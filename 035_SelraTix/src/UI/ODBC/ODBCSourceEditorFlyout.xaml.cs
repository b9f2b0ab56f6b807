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
    }
}
