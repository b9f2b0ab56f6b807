/*
 * Defines the root of the CellValueLookup XML. Each lookup element sits directly under the root,
 * with no wrapper, and its element name decides the concrete subclass that the typed getters later
 * pick out with OfType.
 */
using SelraTix.Commons.Config;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelraTix.Config
{
    [XmlRoot("CellValueLookup")]
    public class CellValueLookupXml : IConfigRoot
    {
        [XmlElement(ElementName = "ExtractableValueLookup", Type = typeof(ExtractableValueLookup))]
        [XmlElement(ElementName = "StaticValueLookup", Type = typeof(StaticValueLookup))]
        [XmlElement(ElementName = "AttributeValueLookup", Type = typeof(AttributeValueLookup))]
        [XmlElement(ElementName = "AllValueLookup", Type = typeof(AllValueLookup))]
        public List<BaseCellValueLookup> Lookups { get; set; }
    }
}
