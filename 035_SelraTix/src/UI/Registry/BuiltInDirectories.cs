namespace SelraTix.UI.Registry
{
    /// <summary>
    /// Directory keys every package has.
    /// </summary>
    public static class BuiltInDirectories
    {
        public const string TARGETDIR = "TARGETDIR";
    }
}
