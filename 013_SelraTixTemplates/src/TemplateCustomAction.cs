/*
 * Maps one custom action to a single XML element whose fields are attributes. The optional
 * extended type is stored as a nullable number but travels in the XML as text.
 */
using System;
using System.Xml.Serialization;

namespace SelraTix.Templates
{
    [XmlType("TemplateCustomAction")]
    public class TemplateCustomAction
    {
        [XmlAttribute("Action")]
        public string Action { get; set; }

        [XmlAttribute("Type")]
        public int Type { get; set; }

        [XmlAttribute("Source")]
        public string Source { get; set; }

        [XmlAttribute("Target")]
        public string Target { get; set; }

        /// <summary>
        /// This property is skipped by the serializer, because an XML attribute cannot hold a
        /// nullable value type; the text property below carries it instead.
        /// </summary>
        [XmlIgnore]
        public long? ExtendedType { get; set; }

        [XmlAttribute("ExtendedType")]
        public string ExtendedTypeAsText
        {
            // A null value returns null, which makes the serializer leave the attribute out
            // entirely.
            get
            {
                if (ExtendedType == null)
                {
                    return null;
                }
                return ExtendedType.ToString();
            }
            set
            {
                // A missing or empty attribute gives null. Otherwise the text must parse as a
                // 64-bit integer: "42" gives 42, while non-numeric text or a value outside the
                // long range throws during deserialization.
                ExtendedType = String.IsNullOrEmpty(value) ? (long?)null : Int64.Parse(value);
            }
        }

        [XmlAttribute("SequenceNumber")]
        public int SequenceNumber { get; set; }

        [XmlAttribute("SequenceCondition")]
        public string SequenceCondition { get; set; }
    }
}
