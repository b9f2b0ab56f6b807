using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Startup;

public sealed partial class StartupPage : Page
{
    public StartupPage()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.StartupPage;
        DataContext = ViewModel;
    }

    internal StartupPageViewModel ViewModel { get; }
}
