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
    }
}
