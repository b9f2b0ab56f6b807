/*
 * Defines the XML shape of a template's Properties.xml: repeated entries directly under the root,
 * each with four string attributes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    [XmlRoot("TemplateProperties")]
    public class TemplateProperties
    {
        #region Members

        /// <summary>
        /// XmlElement on the list places entries straight under the root with no wrapper element;
        /// Name is the key AddPropertiesToTemplate matches on.
        /// </summary>
        [XmlElement("TemplateProperty")]
        public List<TemplateProperty> Properties { get; set; }

        #endregion
    }

    [XmlType(TypeName = "TemplateProperty")]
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
