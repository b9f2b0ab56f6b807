/*
 * Maps one XML-described value taken from a table column. Resolver is kept as a plain string, and
 * nothing here interprets it.
 */
using System.Xml.Serialization;

namespace SelraTix.Config
{
    [XmlType("ExtractableValue")]
    public class ExtractableValue
    {
        [XmlAttribute("Title")]
        public string Title { get; set; }

        [XmlAttribute("TableName")]
        public string TableName { get; set; }

        [XmlAttribute("ColumnName")]
        public string ColumnName { get; set; }

        [XmlAttribute("Resolver")]
        public string Resolver { get; set; }
    }
}
