/*
 * Exposes one row's Driver_, Attribute and Value cells as string properties for an editor. Each
 * getter reads its cell as text, and each setter passes the new value to SetPropertyWithValidaton
 * with a delegate that writes it into the same cell.
 */
using SelraTix.Database;
using SelraTix.Models;

namespace SelraTix.UI.ODBC
{
    internal class ODBCAttributeEditorModel : GenericSmartUIEditorModel
    {
        public ODBCAttributeEditorModel(MsiDataRow row) : base(row)
        {
        }
        public string DriverFK
        {
            get
            {
                return Row["Driver_"].ValueAsString();
            }
            set
            {
                // The delegate ignores its val parameter and writes the setter's captured value;
                // both hold the same string in this call.
                SetPropertyWithValidaton(delegate (string val) { Row["Driver_"].Value = value; }, value);
            }
        }
        public string Attribute
        {
            get
            {
                return Row["Attribute"].ValueAsString();
            }
            set
            {
                SetPropertyWithValidaton(delegate (string val) { Row["Attribute"].Value = value; }, value);
            }
        }
        public string Value
        {
            get
            {
                return Row["Value"].ValueAsString();
            }
            set
            {
                SetPropertyWithValidaton(delegate (string val) { Row["Value"].Value = value; }, value);
            }
        }
    }
}
