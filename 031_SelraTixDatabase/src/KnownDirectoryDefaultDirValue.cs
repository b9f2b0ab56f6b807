namespace SelraTix.Database
{
    /// <summary>
    /// Directory keys with a known meaning in the packages built here.
    /// </summary>
    public static class KnownDirectoryDefaultDirValue
    {
        public const string INSTALLDIR = MsiDatabaseConstants.InstallDir;
    }
}
