/*
 * Hosts the dialog's XAML and exposes its DataContext as a ScriptDetectionRule, or null when it is
 * any other type.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Detection;

public sealed partial class EditScriptDetectionRuleDialog : Microsoft.UI.Xaml.Controls.UserControl
{
    public EditScriptDetectionRuleDialog()
    {
            this.InitializeComponent();
    }

    internal ScriptDetectionRule ViewModel => DataContext as ScriptDetectionRule;
}
