/*
 * Exposes the control's data context as a ScriptDetectionRule view model, or null for any other
 * type.
 */
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Detection;

public sealed partial class EditScriptDetectionRuleDialog : UserControl
{
    public EditScriptDetectionRuleDialog()
    {
        InitializeComponent();
    }

    internal ScriptDetectionRule? ViewModel => DataContext as ScriptDetectionRule;
}
