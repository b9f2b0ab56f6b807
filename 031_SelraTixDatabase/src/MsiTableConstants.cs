namespace SelraTix.Database
{
    /// <summary>
    /// Table names and &lt;Table&gt;_Column_&lt;Column&gt; column names, as the registry import
    /// of 010 uses them.
    /// </summary>
    public static class MsiTableConstants
    {
        public const string Component = "Component";
        public const string Component_Column_Attributes = "Attributes";
        public const string Component_Column_KeyPath = "KeyPath";
        public const string File = "File";
        public const string File_Column_Component = "Component_";
        public const string Registry = "Registry";
        public const string Registry_Column_Registry = "Registry";
        public const string Registry_Column_Root = "Root";
        public const string Registry_Column_Key = "Key";
        public const string Registry_Column_Name = "Name";
        public const string Registry_Column_Value = "Value";
        public const string Registry_Column_Component_ = "Component_";
    }
}
