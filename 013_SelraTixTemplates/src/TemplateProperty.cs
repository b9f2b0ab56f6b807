/*
 * One template property, stored as four XML attributes. Name is the key the manager matches on,
 * and an update replaces only Value.
 */
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    [XmlType("TemplateProperty")]
    public class TemplateProperty
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Value")]
        public string Value { get; set; }

        [XmlAttribute("Action")]
        public string Action { get; set; }

        [XmlAttribute("ApplyOn")]
        public string ApplyOn { get; set; }
    }
}
