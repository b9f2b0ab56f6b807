using System;

namespace SelraTix.Database
{
    /// <summary>
    /// Bits of the Component table's Attributes column under Windows Installer's names, as the
    /// registry import of 010 uses them.
    /// </summary>
    [Flags]
    public enum MsiComponentAttributesFlags
    {
        msidbComponentAttributesLocalOnly = 0x0000,
        msidbComponentAttributesSourceOnly = 0x0001,
        msidbComponentAttributesOptional = 0x0002,
        msidbComponentAttributesRegistryKeyPath = 0x0004,
        msidbComponentAttributesSharedDllRefCount = 0x0008,
        msidbComponentAttributesPermanent = 0x0010,
        msidbComponentAttributesODBCDataSource = 0x0020,
        msidbComponentAttributesTransitive = 0x0040,
        msidbComponentAttributesNeverOverwrite = 0x0080,
        msidbComponentAttributes64bit = 0x0100,
        msidbComponentAttributesDisableRegistryReflection = 0x0200,
        msidbComponentAttributesUninstallOnSupersedence = 0x0400,
        msidbComponentAttributesShared = 0x0800
    }
}
