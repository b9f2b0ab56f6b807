/*
 * Code-behind for the service control editor flyout, which only loads its XAML.
 */
namespace SelraTix.UI.ServiceControl;

public partial class ServiceControlEditorFlyout
{
    public ServiceControlEditorFlyout()
    {
        this.InitializeComponent();
    }
}
