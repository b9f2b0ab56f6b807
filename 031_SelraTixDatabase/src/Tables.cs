namespace SelraTix.Database
{
    /// <summary>
    /// Standard table names, as the builder (004) uses them.
    /// </summary>
    public static class Tables
    {
        public const string Component = MsiDatabaseConstants.ComponentTable;
        public const string Directory = MsiDatabaseConstants.DirectoryTable;
        public const string File = MsiDatabaseConstants.FileTable;
        public const string Registry = MsiDatabaseConstants.RegistryTable;
        public const string ServiceInstall = MsiDatabaseConstants.ServiceInstallTable;
        public const string ServiceControl = MsiDatabaseConstants.ServiceControlTable;
    }
}
