/*
 * Root element of Registries.xml; the registry entries appear as repeated TemplateRegistry
 * elements under it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    [XmlRoot("TemplateRegistries")]
    public class TemplateRegistries
    {
        [XmlElement("TemplateRegistry")]
        public List<TemplateRegistry> Elements { get; set; }
    }
}
