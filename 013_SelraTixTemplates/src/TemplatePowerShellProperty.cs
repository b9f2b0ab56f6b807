/*
 * A named PowerShell property with a Path attribute. Name is the key used for merging and
 * duplicate checks across both roots.
 */
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    [XmlType("TemplatePowerShellProperty")]
    public class TemplatePowerShellProperty
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Path")]
        public string Path { get; set; }

        /// <summary>
        /// With no attribute mapping, the serializer writes Result as a child element, or omits it
        /// when null.
        /// </summary>
        public string Result { get; set; }
    }
}
