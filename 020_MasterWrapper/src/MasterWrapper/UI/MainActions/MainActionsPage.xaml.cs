using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.MainActions;

public sealed partial class MainActionsPage : Page
{
    public MainActionsPage()
    {
        InitializeComponent();
        InstallView.DataContext = ViewModelLocator.Install;
        UninstallView.DataContext = ViewModelLocator.Uninstall;
        RepairView.DataContext = ViewModelLocator.Repair;
    }
}
