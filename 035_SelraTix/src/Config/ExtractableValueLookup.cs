/*
 * Extends a lookup entry with a Selector string, a single KeyValue child element, and alternatives
 * wrapped in an AlternativeValues element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelraTix.Config
{
    [XmlType("ExtractableValueLookup")]
    public class ExtractableValueLookup : BaseCellValueLookup
    {
        [XmlAttribute("Selector")]
        public string Selector { get; set; }

        [XmlElement("KeyValue")]
        public ExtractableValue KeyValue { get; set; }

        [XmlArray("AlternativeValues")]
        public List<ExtractableValue> AlternativeValues { get; set; }
    }
}
