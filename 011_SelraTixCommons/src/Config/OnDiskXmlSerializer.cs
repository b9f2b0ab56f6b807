/*
 * Loads and saves a T as an XML file at a path through XmlSerializer, creating a fresh serializer
 * on each call.
 */
using System.IO;
using System.Xml.Serialization;

namespace SelraTix.Commons.Config
{
    public class OnDiskXmlSerializer<T> : IConfigSerializer<T, string>
    {
        public T Read(string source)
        {
            var serializer = new XmlSerializer(typeof(T));
            // FileMode.Open throws if no file exists at the path.
            using (var stream = File.Open(source, FileMode.Open, FileAccess.Read))
            {
                return (T)serializer.Deserialize(stream);
            }
        }

        public void Write(string target, T config)
        {
            var serializer = new XmlSerializer(typeof(T));
            // StreamWriter creates the file or overwrites an existing one at the path.
            using (var stream = new StreamWriter(target))
            {
                serializer.Serialize(stream, config);
            }
        }
    }
}
