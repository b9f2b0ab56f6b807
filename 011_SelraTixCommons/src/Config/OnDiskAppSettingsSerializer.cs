using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace SelraTix.Commons.Config
{
    /// <summary>
    /// Persists AppSettingsXml as indented UTF-8 XML via DataContractSerializer; extra types passed
    /// to the constructor are known types for polymorphic members.
    /// </summary>
    public class OnDiskAppSettingsSerializer : IConfigSerializer<AppSettingsXml, string>
    {
        private readonly DataContractSerializer serializer;

        public OnDiskAppSettingsSerializer(params System.Type[] knownTypes)
        {
            this.serializer = new DataContractSerializer(typeof(AppSettingsXml),knownTypes);
        }

        public AppSettingsXml Read(string path)
        {
            using (var reader = XmlReader.Create(path))
            {
                return (AppSettingsXml)this.serializer.ReadObject(reader);
            }
        }

        public void Write(string target, AppSettingsXml config)
        {
            string dirPath = System.IO.Path.GetDirectoryName(target);

            // GetDirectoryName is null for a root path, which makes Directory.Exists false and
            // CreateDirectory throw.
            if( !Directory.Exists(dirPath) )
                Directory.CreateDirectory(dirPath);

            // The old file is removed before writing, so a failed write leaves no file at all.
            if (File.Exists(target))
                File.Delete(target);

            var fileName = target;

            // UTF8Encoding(false) writes no byte-order mark, and the XML declaration is omitted.
            var settings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = new UTF8Encoding(false),
                IndentChars = "  ",
                OmitXmlDeclaration = true
            };

            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                serializer.WriteObject(writer, config);
                writer.Flush();
            }
        }
    }
}
