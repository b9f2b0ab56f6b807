/*
 * Extends a lookup entry with fixed values, each serialized as a StaticValue element directly
 * inside the lookup element, with no wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelraTix.Config
{
    [XmlType("StaticValueLookup")]
    public class StaticValueLookup : BaseCellValueLookup
    {
        [XmlElement("StaticValue")]
        public List<StaticValue> Values { get; set; }
    }
}
