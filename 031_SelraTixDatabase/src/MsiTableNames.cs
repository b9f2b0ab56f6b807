namespace SelraTix.Database
{
    /// <summary>
    /// Standard table names, as the file and registry import of 010 uses them.
    /// </summary>
    public static class MsiTableNames
    {
        public const string Component = "Component";
        public const string CreateFolder = "CreateFolder";
        public const string CustomAction = "CustomAction";
        public const string Directory = "Directory";
        public const string Environment = "Environment";
        public const string Feature = "Feature";
        public const string FeatureComponents = "FeatureComponents";
        public const string File = "File";
        public const string Font = "Font";
        public const string Icon = "Icon";
        public const string IniFile = "IniFile";
        public const string InstallExecuteSequence = "InstallExecuteSequence";
        public const string Media = "Media";
        public const string Property = "Property";
        public const string Registry = "Registry";
        public const string RemoveFile = "RemoveFile";
        public const string Shortcut = "Shortcut";
    }
}
