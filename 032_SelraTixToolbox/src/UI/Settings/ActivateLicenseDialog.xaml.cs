/*
 * Hosts the license activation UI and exposes its data context as the activation view model, or
 * null.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Settings;

public partial class ActivateLicenseDialog : UserControl
{
    public ActivateLicenseDialog()
    {
        InitializeComponent();
    }

    internal ActivateLicenseViewModel ViewModel => DataContext as ActivateLicenseViewModel;
}
