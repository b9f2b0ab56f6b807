namespace SelraTix.UI.CustomActions.Predefined_CA
{
    /// <summary>
    /// Table names the predefined actions write to.
    /// </summary>
    public static class BinaryManager
    {
        public const string TableName = "Binary";
    }

    public static class FileManager
    {
        public const string TableName = "File";

        public const string FileColumnName = "File";
    }
}
