namespace SelraTix.Database
{
    /// <summary>
    /// Column names shared by several standard tables.
    /// </summary>
    public static class WellknownDbFields
    {
        public const string Action = "Action";
        public const string Attributes = "Attributes";
        public const string Condition = "Condition";
        public const string Key = "Key";
        public const string KeyPath = "KeyPath";
        public const string Name = "Name";
        public const string Registry = "Registry";
        public const string Root = "Root";
        public const string Sequence = "Sequence";
        public const string Source = "Source";
        public const string Target = "Target";
        public const string Type = "Type";
        public const string Value = "Value";
    }
}
