/*
 * Shows an IntuneApp passed in as the navigation parameter, holding it in ViewModel for the page's
 * bindings and clearing it on navigation away. Once loaded, each SettingsCard is set to a visual
 * state matching its enabled flag. Escape and back accelerators both route to the view model's
 * close command.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.WinUI.Controls;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Helpers;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.Win32;
using System.ComponentModel.Design;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Networking.NetworkOperators;
using Windows.Services.Maps;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;

namespace SelraTix.Toolbox.UI.Intune
{
    /// <summary>
    /// IntuneAppPage.xaml.cs - page that shows an Intune app and its detection rules
    /// </summary>
    public sealed partial class IntuneAppPage : Page
    {
        internal IntuneApp? ViewModel { get; private set; }
        public IntuneAppPage()
        {
            InitializeComponent();
            Loaded += IntuneAppPage_Loaded;
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Any parameter that is not an IntuneApp leaves ViewModel null, and Bindings.Update
            // then re-reads the compiled bindings against it.
            ViewModel = e.Parameter as IntuneApp;
            Bindings?.Update();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Dropping the reference and refreshing bindings detaches the page from the app it
            // showed.
            ViewModel = null;
            Bindings?.Update();
        }

        private void IntuneAppPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Only cards present at load are updated, jumping to their state without transitions.
            foreach (var setting in VisualTreeHelpers.FindChildren<CommunityToolkit.WinUI.Controls.SettingsCard>(this))
                VisualStateManager.GoToState(setting, setting.IsEnabled ? "Normal" : "Disabled", false);
        }

        private void EscapeKeyboardAccelerator_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
        {
            // Marking it handled keeps the key from reaching other handlers.
            args.Handled = true;
            CloseAppTenant();
        }

        private void BackKeyboardAccelerator_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
        {
            args.Handled = true;
            CloseAppTenant();
        }

        private void CloseAppTenant()
        {
            // Requires ViewModel to be set; the command runs only when CanExecute allows.
            if (ViewModel!.CloseCommand.CanExecute(null))
                ViewModel!.CloseCommand.Execute(null);
        }
    }
}
