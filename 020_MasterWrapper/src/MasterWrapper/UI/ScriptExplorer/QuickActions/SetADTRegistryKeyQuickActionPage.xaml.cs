using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace MasterWrapper.UI.ScriptExplorer.QuickActions;

/// <summary>
/// Shown by QuickActionsNavigationService, which passes the view model as the navigation parameter.
/// </summary>
public sealed partial class SetADTRegistryKeyQuickActionPage : Page
{
    public SetADTRegistryKeyQuickActionPage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        DataContext = e.Parameter;
    }
}
