using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Settings;

public sealed partial class ActivateLicenseDialog : Page
{
    public ActivateLicenseDialog()
    {
        InitializeComponent();
    }

    internal ActivateLicenseDialogViewModel? ViewModel => DataContext as ActivateLicenseDialogViewModel;
}
