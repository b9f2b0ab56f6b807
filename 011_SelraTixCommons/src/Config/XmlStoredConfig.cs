/*
 * Base for configs stored as XML bytes; it passes the bytes and a ByteArrayConfigSerializer to the
 * base constructor.
 */
namespace SelraTix.Commons.Config
{
    public abstract class XmlStoredConfig<T> : AbstractConfig<T, byte[]>
        where T : IConfigRoot
    {
        public XmlStoredConfig(byte[] resource) : base(resource, new ByteArrayConfigSerializer<T>())
        {
        }
    }
}
