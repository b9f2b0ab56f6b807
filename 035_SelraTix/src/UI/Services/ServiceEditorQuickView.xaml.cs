/*
 * Code-behind for the service editor quick view, which only loads its XAML.
 */
namespace SelraTix.UI.Services;

public partial class ServiceEditorQuickView
{
    public ServiceEditorQuickView()
    {
        this.InitializeComponent();
    }
}
