/*
 * Code-behind for the service control quick view, which only loads its XAML.
 */
namespace SelraTix.UI.ServiceControl;

public partial class ServiceControlEditorQuickView
{
    public ServiceControlEditorQuickView()
    {
        this.InitializeComponent();
    }
}
