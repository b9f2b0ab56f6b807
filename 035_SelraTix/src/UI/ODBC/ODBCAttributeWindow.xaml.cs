namespace SelraTix.UI.ODBC
{
    /// <summary>
    /// Window of ODBCAttributeWindowViewModel: adds or edits one attribute of an ODBC driver or data source. It was missing from the code and is written for its caller.
    /// </summary>
    public partial class ODBCAttributeWindow
    {
        public ODBCAttributeWindow()
        {
            InitializeComponent();
        }
    }
}
