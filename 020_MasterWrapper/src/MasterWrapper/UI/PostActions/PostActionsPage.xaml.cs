using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.PostActions;

public sealed partial class PostActionsPage : Page
{
    public PostActionsPage()
    {
        InitializeComponent();
        PostInstallView.DataContext = ViewModelLocator.PostInstall;
        PostUninstallView.DataContext = ViewModelLocator.PostUninstall;
        PostRepairView.DataContext = ViewModelLocator.PostRepair;
    }
}
