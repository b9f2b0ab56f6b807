namespace SelraTix.UI.Permissions
{
    /// <summary>
    /// Window of the file permission editor (FilePermissionEditorViewModel). It was missing from the
    /// code and is written for its caller (the file editor).
    /// </summary>
    public partial class FilePermissionEditorWindow
    {
        public FilePermissionEditorWindow()
        {
            InitializeComponent();
        }
    }
}
