/*
 * Maps one fixed value paired with the text shown for it, both read from XML attributes.
 */
using System.Xml.Serialization;

namespace SelraTix.Config
{
    [XmlType("StaticValue")]
    public class StaticValue
    {
        [XmlAttribute("Value")]
        public string Value { get; set; }

        [XmlAttribute("DisplayValue")]
        public string DisplayValue { get; set; }
    }
}
