namespace SelraTix.Database
{
    /// <summary>
    /// Windows Installer constants under their msi.h names, as the editor (035) uses them.
    /// </summary>
    public static class MsiInterop
    {
        public const int MSIDBCOMPONENTATTRIBUTESREGISTRYKEYPATH = 0x0004;
        public const int MSIDBCOMPONENTATTRIBUTESODBCDATASOURCE = 0x0020;
    }
}
