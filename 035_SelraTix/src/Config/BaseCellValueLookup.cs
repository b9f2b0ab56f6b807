/*
 * Maps the attributes of one lookup entry in the CellValueLookup XML. EditedTable and EditedColumn
 * tie the entry to a table column, and CellValueLookupConfig filters on them by exact match.
 */
using System.Xml.Serialization;

namespace SelraTix.Config
{
    [XmlType("BaseCellValueLookup")]
    public class BaseCellValueLookup
    {
        [XmlAttribute("Title")]
        public string Title { get; set; }

        [XmlAttribute("EditedTable")]
        public string EditedTable { get; set; }

        [XmlAttribute("EditedColumn")]
        public string EditedColumn { get; set; }

        [XmlAttribute("Order")]
        public int Order { get; set; }

        [XmlAttribute("IsSelected")]
        public string IsSelected { get; set; }
    }
}
