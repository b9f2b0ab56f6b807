/*
 * Exposes the control's data context as a RegistryDetectionRule view model, or null when it is
 * another type.
 */
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Detection;

public sealed partial class EditRegistryDetectionRuleDialog : UserControl
{
    public EditRegistryDetectionRuleDialog()
    {
        InitializeComponent();
    }

    internal RegistryDetectionRule? ViewModel => DataContext as RegistryDetectionRule;
}
