namespace SelraTix.UI.Permissions
{
    /// <summary>
    /// Window of the registry key permission editor (RegistryPermissionEditorViewModel). It was missing from the
    /// code and is written for its caller (the registry editor).
    /// </summary>
    public partial class RegistryPermissionEditorWindow
    {
        public RegistryPermissionEditorWindow()
        {
            InitializeComponent();
        }
    }
}
