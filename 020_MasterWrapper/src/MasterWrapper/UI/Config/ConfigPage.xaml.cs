using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Config;

public sealed partial class ConfigPage : Page
{
    public ConfigPage()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.ConfigPage;
        DataContext = ViewModel;
    }

    internal ConfigPageViewModel ViewModel { get; }
}
