/*
 * Code-behind for the service control editor view, which only loads its XAML.
 */
namespace SelraTix.UI.ServiceControl;

public partial class ServiceControlEditorView
{
    public ServiceControlEditorView()
    {
        this.InitializeComponent();
    }
}
