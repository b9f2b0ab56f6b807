/*
 * Wraps one MSI table row with DataSource_, Attribute and Value columns as string properties. Each
 * getter reads its column as a string, and each setter writes the column through
 * SetPropertyWithValidaton under the property's name.
 */
using SelraTix.Database;
using SelraTix.Models;

namespace SelraTix.UI.ODBC
{
    internal class ODBCSourceAttributeModel : GenericSmartUIEditorModel
    {
        public ODBCSourceAttributeModel(MsiDataRow row) : base(row)
        {

        }

        public string DataSourceFK
        {
            get { return Row["DataSource_"].ValueAsString(); }
            set {
                // The DataSourceFK property name differs from the DataSource_ column it writes.
                SetPropertyWithValidaton<string>(val => { Row["DataSource_"].Value = value; }, value, "DataSourceFK");
            }
        }

        public string Attribute
        {
            get { return Row["Attribute"].ValueAsString(); }
            set {
                SetPropertyWithValidaton<string>(val => { Row["Attribute"].Value = value; }, value, "Attribute");
            }
        }


        public string Value
        {
            get { return Row["Value"].ValueAsString(); }
            set {
                SetPropertyWithValidaton<string>(val => { Row["Value"].Value = value; }, value, "Value");
            }
        }
    }
}
