using SelraTix.Commons.Serializers;

namespace SelraTix.Commons.Config
{
    public abstract class AbstractConfig<T1, T2> : IConfig<T1> where T1 : IConfigRoot
    {

        public AbstractConfig(T2 source, IConfigSerializer<T1, T2> serializer)
        {
            Source = source;
            Serializer = serializer;

            this.Config = this.Serializer.Read(source);
        }

        /// <summary>
        /// If reading the main source throws, the default source is read and becomes Source, so a
        /// later Save writes to the default.
        /// </summary>
        public AbstractConfig(T2 source, T2 defaultSource, IConfigSerializer<T1, T2> serializer)
        {
            Serializer = serializer;
            try
            {
                Source = source;
                this.Config = this.Serializer.Read(source);
            }
            catch
            {
                Source = defaultSource;
                // An exception here is not caught and escapes the constructor.
                this.Config = this.Serializer.Read(defaultSource);
            }
        }

        protected T2 Source { get; private set; }

        protected IConfigSerializer<T1, T2> Serializer { get; }


        protected T1 Config { get; private set; }

        public virtual void Save()
        {
            Serializer.Write(Source, Config);
        }

        public virtual void Save(T2 source)
        {
            // Source is replaced before writing, so later saves and reloads use the new source.
            Source = source;
            Save();
        }

        public virtual void ReloadFromSource()
        {
            this.Config = Serializer.Read(Source);
        }

        public virtual void ReloadFromSource(T2 source)
        {
            Source = source;
            ReloadFromSource();
        }
    }
}
