/*
 * Defines the XML shape of the root-level PowerShell properties file shared by all templates.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    [XmlRoot("TemplatePowerShellProperties")]
    public class TemplatePowerShellProperties
    {
        #region Members

        [XmlElement("TemplatePowerShellProperty")]
        public List<TemplatePowerShellProperty> PowerShellProperties { get; set; }

        #endregion
    }

    [XmlType(TypeName = "TemplatePowerShellProperty")]
    public class TemplatePowerShellProperty
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Path")]
        public string Path { get; set; }

        /// <summary>
        /// Has no attribute mapping, so XmlSerializer writes it as a child element rather than an
        /// attribute.
        /// </summary>
        public string Result { get; set; }
    }
}
