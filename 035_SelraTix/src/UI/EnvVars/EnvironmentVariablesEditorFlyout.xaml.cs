/*
 * Code-behind for the environment variables flyout; loads its XAML markup.
 */
using MahApps.Metro.Controls;

namespace SelraTix.UI.EnvVars
{
    public partial class EnvironmentVariablesEditorFlyout : Flyout
    {
        public EnvironmentVariablesEditorFlyout()
        {
            InitializeComponent();
        }
    }
}
