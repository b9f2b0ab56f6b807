using SelraTix.Package;
using SelraTix.Database;


namespace SelraTix.Msi.Builder
{
    /// <summary>
    /// A captured registry value passed to the import.
    /// </summary>
    public class RegistryImportItem : Registry
    {
        /// <summary>
        /// Original value don't changed during registry import. Use this value
        /// only in case if you need original value (without variables)
        /// </summary>
        public object OriginalValue { get; set; }
    }
}
