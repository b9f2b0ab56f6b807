namespace SelraTix.WinUI.Commons.Controls;

/// <summary>
/// Dialog for editing SettingsCard that has a TextBox editor
/// </summary>
public sealed partial class SettingsCardTextBoxEditingDialog : Microsoft.UI.Xaml.Controls.UserControl
{
    /// <summary>
    /// Creates new SettingsCardTextBoxEditingDialog
    /// </summary>
    public SettingsCardTextBoxEditingDialog()
    {
        // The Label and Value fields are internal, so callers in this assembly set the caption and
        // read the edited text directly.
        InitializeComponent();
    }
}
