using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Upgrade;

public sealed partial class UpgradePage : Page
{
    public UpgradePage()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.Upgrade;
        DataContext = ViewModel;
    }

    internal UpgradeViewModel ViewModel { get; }
}
