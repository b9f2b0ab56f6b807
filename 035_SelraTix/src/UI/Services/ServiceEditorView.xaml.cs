/*
 * Code-behind for the service editor view, which only loads its XAML.
 */
using System.Windows.Controls;

namespace SelraTix.UI.Services;

public partial class ServiceEditorView : UserControl
{
    public ServiceEditorView()
    {
        InitializeComponent();
    }
}
