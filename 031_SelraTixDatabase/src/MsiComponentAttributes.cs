namespace SelraTix.Database
{
    /// <summary>
    /// Bits of the Component table's Attributes column (msidbComponentAttributes*), as the builder
    /// (004) names them.
    /// </summary>
    public enum MsiComponentAttributes
    {
        Local = 0x0000,
        SourceOnly = 0x0001,
        Optional = 0x0002,
        RegistryKeyPath = 0x0004,
        SharedDllRefCount = 0x0008,
        Permanent = 0x0010,
        ODBCDataSource = 0x0020,
        Transitive = 0x0040,
        NeverOverwrite = 0x0080,
        Is64Bit = 0x0100,
        DisableRegistryReflection = 0x0200,
        UninstallOnSupersedence = 0x0400,
        Shared = 0x0800
    }
}
