/*
 * Defines the XML shape of a template's CustomActions.xml: one root element holding repeated
 * action entries, each storing its fields as attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    [XmlType(TypeName = "TemplateCustomAction")]
    public class TemplateCustomAction
    {
        #region Properties

        [XmlAttribute("Action")]
        public string Action { get; set; }

        [XmlAttribute("Type")]
        public int Type { get; set; }

        [XmlAttribute("Source")]
        public string Source { get; set; }

        [XmlAttribute("Target")]
        public string Target { get; set; }

        /// <summary>
        /// XmlSerializer cannot write a nullable value as an attribute, so the string proxy below
        /// carries it: null writes no attribute, and empty or missing text reads back as null. Text
        /// such as "12" parses to 12, and non-numeric text throws FormatException.
        /// </summary>
        [XmlIgnore]
        public long? ExtendedType { get; set; }

        [XmlAttribute("ExtendedType")]
        public string ExtendedTypeAsText
        {
            get => ExtendedType?.ToString();
            set => ExtendedType = string.IsNullOrEmpty(value) ? null : long.Parse(value);
        }

        [XmlAttribute("SequenceNumber")]
        public int SequenceNumber { get; set; }

        [XmlAttribute("SequenceCondition")]
        public string SequenceCondition { get; set; }

        #endregion
    }

    [XmlRoot("TemplateCustomActions")]
    public class TemplateCustomActions
    {
        [XmlElement("TemplateCustomAction")]
        public List<TemplateCustomAction> CustomActions { get; set; }
    }
}
