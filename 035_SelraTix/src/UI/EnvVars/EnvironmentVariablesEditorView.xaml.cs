/*
 * Code-behind for the environment variables editor view; loads its XAML.
 */
using System.Windows.Controls;

namespace SelraTix.UI.EnvVars
{
    public partial class EnvironmentVariablesEditorView : UserControl
    {
        public EnvironmentVariablesEditorView()
        {
            InitializeComponent();
        }
    }
}
