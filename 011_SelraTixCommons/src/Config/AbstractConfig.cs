/*
 * Holds a configuration object of type T that a serializer reads from a source and writes back to
 * it, keeping the current source so that later saves and reloads go to the same place. The
 * three-argument constructor falls back to a default source when reading the primary one throws.
 * After that fallback, the default becomes the stored source, so Save writes to it.
 */
using SelraTix.Commons.Serializers;

namespace SelraTix.Commons.Config
{
    public abstract class AbstractConfig<T, TSource> : IConfig<T> where T : IConfigRoot
    {

        public AbstractConfig(TSource source, IConfigSerializer<T, TSource> serializer)
        {
            Source = source;
            Serializer = serializer;

            this.Config = this.Serializer.Read(source);
        }

        public AbstractConfig(TSource source, TSource defaultSource, IConfigSerializer<T, TSource> serializer)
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
                this.Config = this.Serializer.Read(defaultSource);
            }
        }

        protected TSource Source { get; private set; }

        protected IConfigSerializer<T, TSource> Serializer { get; }


        protected T Config { get; private set; }

        public virtual void Save()
        {
            Serializer.Write(Source, Config);
        }

        /// <summary>
        /// Replaces the stored source before writing, so later Save and ReloadFromSource calls also
        /// use the new source.
        /// </summary>
        public virtual void Save(TSource source)
        {
            Source = source;
            Save();
        }

        public virtual void ReloadFromSource()
        {
            this.Config = Serializer.Read(Source);
        }

        public virtual void ReloadFromSource(TSource source)
        {
            Source = source;
            ReloadFromSource();
        }
    }
}
