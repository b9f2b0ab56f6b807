namespace SelraTix.UI.ODBC
{
    /// <summary>
    /// Window of ODBCAttributeWindowViewModel: adds or edits one attribute of an ODBC driver or data source.
    /// </summary>
    public partial class ODBCAttributeWindow
    {
        public ODBCAttributeWindow()
        {
            InitializeComponent();
        }
    }
}
