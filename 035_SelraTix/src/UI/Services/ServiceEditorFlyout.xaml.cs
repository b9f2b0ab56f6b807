/*
 * Code-behind for the service editor flyout, which only loads its XAML.
 */
namespace SelraTix.UI.Services;

public partial class ServiceEditorFlyout
{
    public ServiceEditorFlyout()
    {
        this.InitializeComponent();
    }
}
