/*
 * Deserializes a config root of type T from an in-memory XML byte array with XmlSerializer; Write
 * throws, so in practice it only reads.
 */
using System.IO;
using System.Xml.Serialization;

// ReSharper disable HeapView.BoxingAllocation

namespace SelraTix.Commons.Config
{
    public class ByteArrayConfigSerializer<T> : IConfigSerializer<T, byte[]>
        where T : IConfigRoot
    {
        public T Read(byte[] source)
        {
            var serializer = new XmlSerializer(typeof(T));
            // The stream wraps the given array, so a null source throws here.
            using (var stream = new MemoryStream(source))
            {
                return (T)serializer.Deserialize(stream);
            }
        }

        public void Write(byte[] target, T config)
        {
            throw new System.NotSupportedException("This serializer only supports reading from source");
        }
    }
}
