/*
 * Defines the XML shape of a template's Registries.xml, with each registry entry stored as
 * attributes under one root element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    [XmlRoot("TemplateRegistries")]
    public class TemplateRegistries
    {
        #region Members

        [XmlElement("TemplateRegistry")]
        public List<TemplateRegistry> Registries { get; set; }

        #endregion
    }

    [XmlType(TypeName = "TemplateRegistry")]
    public class TemplateRegistry
    {
        #region Properties

        /// <summary>
        /// The key AddRegistriesToTemplate matches on; every other field below is overwritten when
        /// an incoming entry has the same value here.
        /// </summary>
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
        /// Read and written as an XML boolean, so attribute text other than the XML boolean forms
        /// makes deserialization fail.
        /// </summary>
        [XmlAttribute("Is64bit")]
        public bool Is64bit { get; set; }

        #endregion
    }
}
