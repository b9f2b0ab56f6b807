/*
 * XAML user control that exposes its data context as a typed view model.
 */
namespace SelraTix.Toolbox.UI.PMPC;

public partial class EditPMPCAppGeneralInfoDialog : Microsoft.UI.Xaml.Controls.UserControl
{
    public EditPMPCAppGeneralInfoDialog() => InitializeComponent();

    /// <summary>
    /// Null when DataContext is unset or of another type.
    /// </summary>
    internal PMPCAppGeneralInfo? ViewModel => DataContext as PMPCAppGeneralInfo;
}
