using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Settings;

public sealed partial class AboutAppView : UserControl
{
    public AboutAppView()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.AboutApp;
    }

    internal AboutAppViewModel ViewModel { get; }
}
