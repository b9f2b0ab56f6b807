namespace SelraTix.Commons.Config
{
    /// <summary>
    /// A generic interface for serializing and deserializing models
    /// </summary>
    /// <typeparam name="T">Type of serializable model</typeparam>
    /// <typeparam name="TS">Type of the serialization target (e.g. string for XML or byte[] for binary)</typeparam>
    public interface IConfigSerializer<T, in TS> : IConfigReader<T, TS>, IConfigWriter<T, TS>
    {
    }
}
