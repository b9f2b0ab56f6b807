/*
 * Exposes the control's data context as a FileDetectionRule view model, or null for any other
 * type.
 */
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Detection;

public sealed partial class EditFileDetectionRuleDialog : UserControl
{
    public EditFileDetectionRuleDialog()
    {
        InitializeComponent();
    }

    internal FileDetectionRule? ViewModel => DataContext as FileDetectionRule;
}
