/*
 * XML-bound description of one path of a predefined directory and its user and 64-bit flags.
 */
using System.Xml.Serialization;

namespace SelraTix.Database.Config
{
    [XmlType(typeName: "PredefinedDirectoryPath")]
    public class PredefinedDirectoryPath
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances.
        /// </summary>
        public PredefinedDirectoryPath()
        {
        }

        [XmlAttribute(AttributeName = "Path")]
        public string Path { get; set; }

        [XmlAttribute(AttributeName = "IsUserSpecificPath")]
        public bool IsUserSpecificPath { get; set; }

        [XmlAttribute(AttributeName = "IsX64Path")]
        public bool IsX64Path { get; set; }
    }
}
