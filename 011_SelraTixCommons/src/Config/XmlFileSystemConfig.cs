/*
 * Ties a config of type T to one XML file path, loaded through the read-only
 * OnDiskConfigSerializer.
 */
namespace SelraTix.Commons.Config
{
    public abstract class XmlFileSystemConfig<T> : AbstractConfig<T, string> where T : IConfigRoot
    {
        protected string Path { get; }

        public XmlFileSystemConfig(string path) : base(path, new OnDiskConfigSerializer<T>())
        {
            this.Path = path;
        }
    }
}
