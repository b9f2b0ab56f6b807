using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Settings;

public sealed partial class SettingsPage : Page
{
    public SettingsPage()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.Settings;
        DataContext = ViewModel;
    }

    internal SettingsPageViewModel ViewModel { get; }
}
