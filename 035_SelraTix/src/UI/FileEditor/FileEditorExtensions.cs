namespace SelraTix.UI.FileEditor
{
    /// <summary>
    /// IsNull, used by the file editor's command conditions.
    /// </summary>
    internal static class FileEditorExtensions
    {
        public static bool IsNull(this object obj)
        {
            return obj == null;
        }
    }
}
