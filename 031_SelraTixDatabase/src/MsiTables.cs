namespace SelraTix.Database
{
    /// <summary>
    /// Table names and &lt;Table&gt;_&lt;Column&gt; column names, as the shortcut editor of 035
    /// uses them.
    /// </summary>
    public static class MsiTables
    {
        public const string Component = "Component";
        public const string Component_Directory = "Directory_";
        public const string Component_KeyPath = "KeyPath";
        public const string Directory = "Directory";
        public const string Directory_Directory = "Directory";
        public const string Directory_DirectoryParent = "Directory_Parent";
        public const string Directory_DefaultDir = "DefaultDir";
        public const string Feature = "Feature";
        public const string FeatureComponents = "FeatureComponents";
        public const string FeatureComponents_Feature = "Feature_";
        public const string FeatureComponents_Component = "Component_";
        public const string File = "File";
        public const string Icon = "Icon";
        public const string Shortcut = "Shortcut";
        public const string Shortcut_Shortcut = "Shortcut";
        public const string Shortcut_Directory = "Directory_";
        public const string Shortcut_Name = "Name";
        public const string Shortcut_Component = "Component_";
        public const string Shortcut_Target = "Target";
        public const string Shortcut_Arguments = "Arguments";
        public const string Shortcut_Description = "Description";
        public const string Shortcut_ShowCmd = "ShowCmd";
        public const string Shortcut_WkDir = "WkDir";
    }
}
