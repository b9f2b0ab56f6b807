/*
 * Code-behind for a MahApps flyout whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using MahApps.Metro.Controls;

namespace SelraTix.UI.Templates
{
    public partial class TemplateEditorPowerShellFlyout : Flyout
    {
        public TemplateEditorPowerShellFlyout()
        {
            InitializeComponent();
        }
    }
}
