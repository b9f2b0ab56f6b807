using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;

namespace SelraTix.Toolbox.UI.Intune;

/// <summary>
/// Page of one signed-in Intune tenant: its connection, the apps in Intune, the app template and
/// the packages being prepared for upload. The tenant comes as the navigation parameter.
/// </summary>
public sealed partial class IntuneTenantPage : Page
{
    public IntuneTenantPage()
    {
        InitializeComponent();
    }

    internal IntuneTenant? ViewModel { get; private set; }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        ViewModel = e.Parameter as IntuneTenant;
        // ViewModel raises no change notice, so the compiled bindings are refreshed by hand.
        Bindings?.Update();
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        ViewModel = null;
        Bindings?.Update();
    }

    private void EscapeKeyboardAccelerator_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        args.Handled = true;
        CloseTenant();
    }

    private void BackKeyboardAccelerator_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        args.Handled = true;
        CloseTenant();
    }

    private void CloseTenant()
    {
        if (ViewModel is not null && ViewModel.CloseCommand.CanExecute(null))
        {
            ViewModel.CloseCommand.Execute(null);
        }
    }
}
