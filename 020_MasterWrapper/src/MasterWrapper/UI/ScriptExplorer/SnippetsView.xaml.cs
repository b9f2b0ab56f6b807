using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.ScriptExplorer;

/// <summary>
/// A snippet list; its DataContext is the built-in or the user's snippets page view model.
/// </summary>
public sealed partial class SnippetsView : Page
{
    public SnippetsView()
    {
        InitializeComponent();
    }
}
