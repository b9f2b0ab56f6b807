/*
 * XmlSerializer maps each property to a child element of the same name, and an absent element
 * leaves its property null.
 */
using System.Xml.Serialization;

namespace SelraTix.Intune
{
    public class EncryptionInfoXml
    {
        [XmlElement("EncryptionKey")]
        public string? EncryptionKey { get; set; }

        [XmlElement("MacKey")]
        public string? MacKey { get; set; }

        [XmlElement("InitializationVector")]
        public string? InitializationVector { get; set; }

        [XmlElement("Mac")]
        public string? Mac { get; set; }

        [XmlElement("ProfileIdentifier")]
        public string? ProfileIdentifier { get; set; }

        /// <summary>
        /// The digest and its algorithm name are stored only as strings, with no checking done
        /// here.
        /// </summary>
        [XmlElement("FileDigest")]
        public string? FileDigest { get; set; }

        [XmlElement("FileDigestAlgorithm")]
        public string? FileDigestAlgorithm { get; set; }
    }
}
