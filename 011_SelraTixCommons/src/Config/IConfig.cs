namespace SelraTix.Commons.Config
{
    /// <summary>
    /// A config whose model of type T is read from a source and can be saved back to it.
    /// </summary>
    public interface IConfig<T> where T : IConfigRoot
    {
        void Save();

        void ReloadFromSource();
    }
}
