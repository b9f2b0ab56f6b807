namespace SelraTix.Package
{
    /// <summary>
    /// Where a context menu entry is shown. Besides these values any file extension, such as
    /// "txt", may be given.
    /// </summary>
    public class ContextMenuType : EnumString
    {
        public ContextMenuType(string name)
            : base(name) { }

        public static readonly ContextMenuType AnyFileType = new ContextMenuType("*");
        public static readonly ContextMenuType Directory = new ContextMenuType("Directory");
        public static readonly ContextMenuType DirectoryBackground = new ContextMenuType("Directory\\Background");
    }
}
