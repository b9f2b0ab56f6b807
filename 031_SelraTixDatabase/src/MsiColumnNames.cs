namespace SelraTix.Database
{
    /// <summary>
    /// Column names of the standard tables, as the file and registry import of 010 uses them.
    /// </summary>
    public static class MsiColumnNames
    {
        public const string Component = "Component";
        public const string DefaultDir = "DefaultDir";
        public const string Directory = "Directory";
        public const string Environment = "Environment";
        public const string File = "File";
        public const string FileKey = "FileKey";
        public const string FileName = "FileName";
        public const string IniFile = "IniFile";
        public const string Name = "Name";
        public const string Registry = "Registry";
        public const string Value = "Value";
    }
}
