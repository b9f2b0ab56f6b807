using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.PreActions;

public sealed partial class PreActionsPage : Page
{
    public PreActionsPage()
    {
        InitializeComponent();
        PreInstallView.DataContext = ViewModelLocator.PreInstall;
        PreUninstallView.DataContext = ViewModelLocator.PreUninstall;
        PreRepairView.DataContext = ViewModelLocator.PreRepair;
    }
}
