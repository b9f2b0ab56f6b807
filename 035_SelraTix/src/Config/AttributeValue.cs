/*
 * Defines XML-serializable configuration types for cell-value lookups. AttributeValueLookup holds
 * a list of numbered value entries and a list of group definitions. AllValueLookup adds no data
 * and only sets its inherited Title to "All" when constructed.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelraTix.Config
{
    [XmlType("AttributeValue")]
    public class AttributeValue
    {
        [XmlAttribute("Value")]
        public int Value { get; set; }
        [XmlAttribute("Description")]
        public string Description { get; set; }
        [XmlAttribute("GroupName")]
        public string GroupName { get; set; }
        /// <summary>
        /// The XML attribute is bound by this exact spelling, so changing the name in the attribute
        /// would stop existing config files from filling this property.
        /// </summary>
        [XmlAttribute("AddSeperatorAfter")]
        public bool AddSeperatorAfter { get; set; }

    }

    [XmlType("AttributeValueLookup")]
    public class AttributeValueLookup : BaseCellValueLookup
    {
        /// <summary>
        /// The XML element is named AttributeValues even though the property is Attributes, and
        /// each item is written under the AttributeValue type name.
        /// </summary>
        [XmlArray("AttributeValues")]
        public List<AttributeValue> Attributes { get; set; }
        [XmlArray("GroupDefinitions")]
        public List<GroupDefinition> GroupDefinitions { get; set; }
    }

    [XmlType("AllValueLookup")]
    public class AllValueLookup : BaseCellValueLookup
    {
        private const string AllTitle = "All";
        public AllValueLookup()
        {
            Title = AllTitle;
        }
    }

}
