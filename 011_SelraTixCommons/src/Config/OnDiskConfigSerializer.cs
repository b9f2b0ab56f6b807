/*
 * Loads a config of type T from an XML file with XmlSerializer; Write always throws
 * NotSupportedException, so instances are read-only.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SelraTix.Commons.Config
{
    public class OnDiskConfigSerializer<T> : IConfigSerializer<T, string> where T : IConfigRoot
    {
        public T Read(string source)
        {
            var serializer = new XmlSerializer(typeof(T));
            // FileShare.ReadWrite lets the file be read while another handle has it open for
            // writing.
            using (var stream = File.Open(source, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        public void Write(string target, T config)
        {
            throw new System.NotSupportedException("This serializer only supports reading from source");
        }
    }
}
