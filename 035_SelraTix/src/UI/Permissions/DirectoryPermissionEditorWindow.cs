/*
 * Code-behind for the directory permission editor window; its constructor only loads the window's
 * XAML-defined content.
 */
using SelraTix.Commons;
using SelraTix.UI.Security;
using System.Windows;

namespace SelraTix.UI.Permissions
{
    /// <summary>
    /// Interaction logic for DirectoryPermissionEditorWindow.xaml
    /// </summary>
    public partial class DirectoryPermissionEditorWindow
    {
        public DirectoryPermissionEditorWindow()
        {
            InitializeComponent();
        }
    }
}
