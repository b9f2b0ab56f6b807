namespace SelraTix.UI.Permissions
{
    /// <summary>
    /// Window of the file permission editor (FilePermissionEditorViewModel).
    /// </summary>
    public partial class FilePermissionEditorWindow
    {
        public FilePermissionEditorWindow()
        {
            InitializeComponent();
        }
    }
}
