/*
 * XML-bound description of one predefined table: its flags, sort column, help link and column
 * definitions. GetPredefinedColumn looks up one column by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SelraTix.Database.Config
{
    [XmlType(typeName: "PredefinedTable")]
    public class PredefinedTable
    {
        [XmlAttribute(AttributeName = "TableName")]
        public string TableName { get; set; }

        [XmlAttribute(AttributeName = "IsReadOnly")]
        public bool IsReadOnly { get; set; }

        [XmlAttribute(AttributeName = "IsSysTable")]
        public bool IsSysTable { get; set; }

        [XmlAttribute(AttributeName = "IsInternal")]
        public bool IsInternal { get; set; }

        [XmlAttribute(AttributeName = "SortByColumn")]
        public string SortByColumn { get; set; }
        [XmlAttribute(AttributeName = "MSDNOnlineUrl")]
        public string MSDNOnlineUrl { get; set; }

        /// <summary>
        /// Columns are read from a wrapping `PredefinedColumns` element.
        /// </summary>
        [XmlArray(ElementName = "PredefinedColumns")]
        public List<PredefinedColumn> PredefinedColumns { get; set; }

        public PredefinedColumn GetPredefinedColumn(string columnName)
        {
            // Name matching is ordinal and case-sensitive; no match gives null, and two columns
            // with the same name make SingleOrDefault throw.
            return PredefinedColumns.SingleOrDefault(x => x.ColumnName.Equals(columnName));
        }
    }
}
