/*
 * Exposes the control's data context as an MsiDetectionRule view model, or null for any other
 * type.
 */
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Detection;

public sealed partial class EditMsiDetectionRuleDialog : UserControl
{
    public EditMsiDetectionRuleDialog()
    {
        InitializeComponent();
    }

    internal MsiDetectionRule? ViewModel => DataContext as MsiDetectionRule;
}
