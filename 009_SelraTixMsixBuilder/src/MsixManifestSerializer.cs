using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SelraTix.Msix.Builder
{
    /// <summary>
    /// Writes AppxManifest.xml from the manifest model. The root declares the usual prefixes of the
    /// manifest namespaces and, unless the model sets them, lists every prefix but the default one
    /// in IgnorableNamespaces.
    /// </summary>
    internal class MsixManifestSerializer
    {
        public static readonly MsixManifestSerializer Instance = new MsixManifestSerializer();

        private static readonly (string Prefix, string Namespace)[] Namespaces =
        {
            ("uap", "http://schemas.microsoft.com/appx/manifest/uap/windows10"),
            ("uap2", "http://schemas.microsoft.com/appx/manifest/uap/windows10/2"),
            ("uap3", "http://schemas.microsoft.com/appx/manifest/uap/windows10/3"),
            ("uap4", "http://schemas.microsoft.com/appx/manifest/uap/windows10/4"),
            ("uap5", "http://schemas.microsoft.com/appx/manifest/uap/windows10/5"),
            ("uap6", "http://schemas.microsoft.com/appx/manifest/uap/windows10/6"),
            ("uap7", "http://schemas.microsoft.com/appx/manifest/uap/windows10/7"),
            ("uap10", "http://schemas.microsoft.com/appx/manifest/uap/windows10/10"),
            ("uap11", "http://schemas.microsoft.com/appx/manifest/uap/windows10/11"),
            ("desktop4", "http://schemas.microsoft.com/appx/manifest/desktop/windows10/4"),
            ("desktop5", "http://schemas.microsoft.com/appx/manifest/desktop/windows10/5"),
            ("desktop6", "http://schemas.microsoft.com/appx/manifest/desktop/windows10/6"),
            ("desktop7", "http://schemas.microsoft.com/appx/manifest/desktop/windows10/7"),
            ("desktop9", "http://schemas.microsoft.com/appx/manifest/desktop/windows10/9"),
            ("rescap", "http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities"),
            ("com", "http://schemas.microsoft.com/appx/manifest/com/windows10"),
            ("com2", "http://schemas.microsoft.com/appx/manifest/com/windows10/2"),
            ("com3", "http://schemas.microsoft.com/appx/manifest/com/windows10/3"),
            ("iot", "http://schemas.microsoft.com/appx/manifest/iot/windows10"),
            ("mobile", "http://schemas.microsoft.com/appx/manifest/mobile/windows10")
        };

        private readonly XmlSerializer _serializer = new XmlSerializer(typeof(SelraTix.Msix.Package.Package));

        private MsixManifestSerializer()
        {
        }

        public void Write(string path, SelraTix.Msix.Package.Package manifest)
        {
            using (var stream = File.Create(path))
            {
                Write(stream, manifest);
            }
        }

        public void Write(Stream stream, SelraTix.Msix.Package.Package manifest)
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, "http://schemas.microsoft.com/appx/manifest/foundation/windows10");
            foreach (var (prefix, ns) in Namespaces)
            {
                namespaces.Add(prefix, ns);
            }

            manifest.IgnorableNamespaces ??= string.Join(" ", Namespaces.Select(n => n.Prefix));

            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, CloseOutput = false }))
            {
                _serializer.Serialize(writer, manifest, namespaces);
            }
        }
    }
}
