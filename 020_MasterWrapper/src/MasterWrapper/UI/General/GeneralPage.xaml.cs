using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.General;

public sealed partial class GeneralPage : Page
{
    public GeneralPage()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.GeneralPage;
        DataContext = ViewModel;
    }

    internal GeneralPageViewModel ViewModel { get; }
}
