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

            // GetDirectoryName is null for a root path and empty for a bare file name; neither
            // needs a directory created.
            if( !string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath) )
                Directory.CreateDirectory(dirPath);

            // The settings are written to a temporary file first, so a failed write leaves the old file in place.
            var tempFile = target + ".tmp";

            // UTF8Encoding(false) writes no byte-order mark, and the XML declaration is omitted.
            var settings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = new UTF8Encoding(false),
                IndentChars = "  ",
                OmitXmlDeclaration = true
            };

            using (XmlWriter writer = XmlWriter.Create(tempFile, settings))
            {
                serializer.WriteObject(writer, config);
                writer.Flush();
            }

            if (File.Exists(target))
                File.Delete(target);
            File.Move(tempFile, target);
        }
    }
}
