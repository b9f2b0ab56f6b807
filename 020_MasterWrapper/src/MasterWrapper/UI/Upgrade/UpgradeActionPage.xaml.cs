using MasterWrapper.UI.MainMenu;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace MasterWrapper.UI.Upgrade;

/// <summary>
/// Shows the upgrade action being added or edited. Leaving with unsaved changes is stopped and the
/// view model asks first, as on the template page.
/// </summary>
public sealed partial class UpgradeActionPage : Page
{
    public UpgradeActionPage()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.Upgrade;
        DataContext = ViewModel;
    }

    internal UpgradeViewModel ViewModel { get; }

    protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
    {
        var destinationPageId = MainMenuPage.PageTypeToPageId(e.SourcePageType);
        if (ViewModel.NavigatingFromCommand.CanExecute(destinationPageId))
        {
            e.Cancel = true;
            ViewModel.NavigatingFromCommand.Execute(destinationPageId);
        }
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        ViewModel.NavigatedFromCommand.Execute(null);
    }
}
