/*
 * Holds one ODBC data source chosen for import: its name, driver, bitness and an observable list
 * of attribute models.
 */
using SelraTix.Commons;
using System.Collections.Generic;
using SelraTix.Presentation;
using SelraTix.UI.ODBC;

namespace SelraTix.Models
{
    internal class ODBCDataSourceImportModel
    {
        public string DataSource { get; set; }
        public string Driver { get; set; }

        public bool Is64Bit { get; set; }

        public string Is64BitDisplayValue
        {
            get
            {
                // The flag is shown as "32bit" or "64bit" from a static map, with "ERROR" if the
                // lookup gives an empty string.
                var retVal = Is64BitDictionary[Is64Bit];

                return retVal.IsNotEmpty() ? retVal : "ERROR";
            }
        }

        private static readonly IDictionary<bool, string> Is64BitDictionary = new SafeKeyAccessDictionary<bool, string>
        {
            [false] = "32bit",
            [true] = "64bit"
        };

        public ObservableList<ODBCDataSourceAttributeImportModel> Attributes { get; } = new ObservableList<ODBCDataSourceAttributeImportModel>();
    }
}
