namespace SelraTix.UI.FileEditor
{
    /// <summary>
    /// IsNull, used by the file editor's command conditions; it was missing from the code and is
    /// written for them.
    /// </summary>
    internal static class FileEditorExtensions
    {
        public static bool IsNull(this object obj)
        {
            return obj == null;
        }
    }
}
