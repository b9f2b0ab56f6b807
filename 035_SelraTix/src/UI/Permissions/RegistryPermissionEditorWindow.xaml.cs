namespace SelraTix.UI.Permissions
{
    /// <summary>
    /// Window of the registry key permission editor (RegistryPermissionEditorViewModel).
    /// </summary>
    public partial class RegistryPermissionEditorWindow
    {
        public RegistryPermissionEditorWindow()
        {
            InitializeComponent();
        }
    }
}
