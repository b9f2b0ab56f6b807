/*
 * XAML user control that reads its view model from its data context.
 */
namespace SelraTix.Toolbox.UI.Intune;

public sealed partial class EditIntuneConnectionSettingsDialog : global::Microsoft.UI.Xaml.Controls.UserControl
{
    public EditIntuneConnectionSettingsDialog()
    {
        this.InitializeComponent();
    }
    /// <summary>
    /// Null when DataContext is unset or holds another type.
    /// </summary>
    internal IntuneConnectionSettingsViewModel? ViewModel => DataContext as IntuneConnectionSettingsViewModel;
}
