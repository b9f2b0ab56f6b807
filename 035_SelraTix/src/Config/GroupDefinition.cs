/*
 * Maps a group name and group type pair, read from XML attributes.
 */
using System.Xml.Serialization;

namespace SelraTix.Config
{
    [XmlType("GroupDefinition")]
    public class GroupDefinition
    {
        [XmlAttribute("GroupName")]
        public string GroupName { get; set; }

        [XmlAttribute("GroupType")]
        public string GroupType { get; set; }
    }
}
