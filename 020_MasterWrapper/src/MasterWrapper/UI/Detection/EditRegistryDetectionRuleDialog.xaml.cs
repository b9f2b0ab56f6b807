using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Detection;

public sealed partial class EditRegistryDetectionRuleDialog : UserControl
{
    /// <summary>
    /// Loads the layout declared in the paired XAML file.
    /// </summary>
    public EditRegistryDetectionRuleDialog()
    {
        InitializeComponent();
    }
}
