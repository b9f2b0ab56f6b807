/*
 * Defines the XML shape of the exclusions data: an Exclusions root with repeated Exclusion
 * elements, each holding Path, IsRegex and ExcludeAtCapture as attributes.
 */
namespace BriroVex.Exclusions
{
    using SelraTix.Commons.Config;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlRoot("Exclusions")]
    public class ExclusionsXml : IConfigRoot
    {
        public ExclusionsXml()
        {
        }

        /// <summary>
        /// There is no wrapper element, so each list item is a direct child of the root.
        /// </summary>
        [XmlElement("Exclusion")]
        public List<Exclusion> Exclusions { get; set; }
    }

    [XmlType("Exclusion")]
    public class Exclusion
    {
        public Exclusion()
        {
        }

        [XmlAttribute("Path")]
        public string Path { get; set; }

        [XmlAttribute("IsRegex")]
        public bool IsRegex { get; set; }

        [XmlAttribute("ExcludeAtCapture")]
        public bool ExcludeAtCapture { get; set; }
    }
}
