namespace SelraTix.UI.CustomActions.Predefined_CA;

/// <summary>
/// Interaction logic for PredefinedCARegisterDllView.xaml
/// </summary>
public partial class PredefinedCARegisterDllView
{
    /// <summary>
    /// Code-behind that only loads the XAML.
    /// </summary>
    public PredefinedCARegisterDllView()
    {
        InitializeComponent();
    }
}
