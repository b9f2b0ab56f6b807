/*
 * Reads AppSettingsXml from a byte array with one DataContractSerializer created in the
 * constructor and reused by every Read; Write throws.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SelraTix.Commons.Config
{
    public class EmbeddedAppSettingsSerializer : IConfigSerializer<AppSettingsXml, byte[]>
    {
        private readonly DataContractSerializer serializer;

        public EmbeddedAppSettingsSerializer(params Type[] knownTypes)
        {
            // The known types are the concrete types of values stored as object in the Settings
            // dictionary; a value of an unlisted type makes ReadObject fail.
            serializer = new DataContractSerializer(typeof(AppSettingsXml), knownTypes);
        }

        public AppSettingsXml Read(byte[] source)
        {
            using (var stream = new MemoryStream(source))
            {
                return (AppSettingsXml) serializer.ReadObject(stream);
            }
        }

        public void Write(byte[] target, AppSettingsXml config)
        {
            throw new NotImplementedException("Does not support writing at least right now.");
        }
    }
}
