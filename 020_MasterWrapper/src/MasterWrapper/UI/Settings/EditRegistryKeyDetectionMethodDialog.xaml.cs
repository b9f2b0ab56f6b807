using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Settings;

public sealed partial class EditRegistryKeyDetectionMethodDialog : UserControl
{
    public EditRegistryKeyDetectionMethodDialog()
    {
        InitializeComponent();
    }

    internal RegistryKeyDetectionMethodViewModel? ViewModel => DataContext as RegistryKeyDetectionMethodViewModel;
}
