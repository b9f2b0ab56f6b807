using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.ScriptEditor;

public sealed partial class WebView2RequiredDialog : Page
{
    public WebView2RequiredDialog()
    {
        InitializeComponent();
    }

    internal WebView2RequiredDialogViewModel? ViewModel => DataContext as WebView2RequiredDialogViewModel;
}
