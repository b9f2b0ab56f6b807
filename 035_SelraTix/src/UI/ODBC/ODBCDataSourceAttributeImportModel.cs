/*
 * A plain pair of an attribute name and a value of any runtime type.
 */
namespace SelraTix.UI.ODBC
{
    internal class ODBCDataSourceAttributeImportModel
    {
        public string Attribute { get; set; }
        public dynamic Value { get; set; }
    }
}
