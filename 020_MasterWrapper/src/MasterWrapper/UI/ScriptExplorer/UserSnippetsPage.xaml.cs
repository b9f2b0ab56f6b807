using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.ScriptExplorer;

public sealed partial class UserSnippetsPage : Page
{
    public UserSnippetsPage()
    {
        InitializeComponent();
    }
}
