namespace SelraTix.UI.Registry
{
    /// <summary>
    /// Directory keys every package has. It was missing from the code and is written for its caller
    /// (RegistryEditorViewModel).
    /// </summary>
    public static class BuiltInDirectories
    {
        public const string TARGETDIR = "TARGETDIR";
    }
}
