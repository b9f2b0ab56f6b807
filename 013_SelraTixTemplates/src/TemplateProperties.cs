/*
 * Root element of Properties.xml; the properties appear as repeated TemplateProperty elements
 * under it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    [XmlRoot("TemplateProperties")]
    public class TemplateProperties
    {
        [XmlElement("TemplateProperty")]
        public List<TemplateProperty> Elements { get; set; }
    }
}
