using MasterWrapper.UI.PowerShell;
using MasterWrapper.UI.ScriptExplorer;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace MasterWrapper.UI.ScriptEditor;

/// <summary>
/// Hosts the PowerShell editor. Coming here refreshes the script from the pages; leaving gives the
/// edited script back to them.
/// </summary>
public sealed partial class ScriptEditorPage : Page
{
    public ScriptEditorPage()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.ScriptEditor;
        Workspace = ViewModelLocator.PowerShellEditorWorkspace;
        DataContext = ViewModel;
    }

    internal ScriptEditorViewModel ViewModel { get; }

    internal PowerShellEditorWorkspaceViewModel Workspace { get; }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        ViewModel.Refresh();
        await PowerShellEditor.TestForRuntime();
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        ViewModel.Apply();
        Editor.Close();
        base.OnNavigatedFrom(e);
    }
}
