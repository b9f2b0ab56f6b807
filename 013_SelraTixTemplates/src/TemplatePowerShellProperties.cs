/*
 * Root element of a PowerShellProperties.xml file; each property is written as a repeated child
 * element directly under it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    [XmlRoot("TemplatePowerShellProperties")]
    public class TemplatePowerShellProperties
    {
        [XmlElement("TemplatePowerShellProperty")]
        public List<TemplatePowerShellProperty> Elements { get; set; }
    }
}
