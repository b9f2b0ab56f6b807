/*
 * One registry entry whose fields are written as XML attributes. The Registry attribute is the key
 * the manager uses to match entries, and it is the one field an update does not overwrite.
 */
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    [XmlType("TemplateRegistry")]
    public class TemplateRegistry
    {
        [XmlAttribute("Registry")]
        public string Registry { get; set; }

        [XmlAttribute("Root")]
        public int Root { get; set; }

        [XmlAttribute("Key")]
        public string Key { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Value")]
        public string Value { get; set; }

        [XmlAttribute("Component_")]
        public string Component_ { get; set; }

        /// <summary>
        /// The serializer writes and reads this flag as the text "true" or "false".
        /// </summary>
        [XmlAttribute("Is64bit")]
        public bool Is64bit { get; set; }
    }
}
