/*
 * Backs the installed-apps page: it takes its view model from the shared locator, opens the logo's
 * context flyout where the pointer is released, and routes the Escape and Back accelerators to one
 * close routine.
 */
namespace SelraTix.Toolbox.Views.Pages
{
    public partial class InstalledAppPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        public InstalledAppPage()
        {
            this.InitializeComponent();
            // Passing true means this handler still runs when a child element has already marked
            // the pointer release as handled.
            LogoFrame.AddHandler(Microsoft.UI.Xaml.UIElement.PointerReleasedEvent, new Microsoft.UI.Xaml.Input.PointerEventHandler(LogoFrame_PointerRelease), true /* handledEventsToo */);
            this.ViewModel = global::SelraTix.Toolbox.UI.ViewModelLocator.InstalledApps;
        }

        internal global::SelraTix.Toolbox.UI.InstalledApps.InstalledAppsPageViewModel ViewModel { get; }


        private void LogoFrame_PointerRelease(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // The point is taken relative to LogoFrame, the same element passed to ShowAt, so the
            // flyout opens where the pointer was released.
            var point = e.GetCurrentPoint(LogoFrame).Position;
            Microsoft.UI.Xaml.Controls.Primitives.FlyoutShowOptions options = new()
            {
                Position = point
            };
            LogoFrame.ContextFlyout.ShowAt(LogoFrame, options);
        }

        private void EscapeKeyboardAccelerator_Invoked(Microsoft.UI.Xaml.Input.KeyboardAccelerator sender, Microsoft.UI.Xaml.Input.KeyboardAcceleratorInvokedEventArgs args)
        {
            // Marking the accelerator handled stops further processing of the key press.
            args.Handled = true;
            CloseSelectedApp();
        }

        private void BackKeyboardAccelerator_Invoked(Microsoft.UI.Xaml.Input.KeyboardAccelerator sender, Microsoft.UI.Xaml.Input.KeyboardAcceleratorInvokedEventArgs args)
        {
            args.Handled = true;
            CloseSelectedApp();
        }

        private void CloseSelectedApp()
        {
            // When CanExecute reports false, Execute is skipped, so both accelerators then do
            // nothing.
            if (ViewModel.CloseSelectedAppCommand.CanExecute(null))
            {
                ViewModel.CloseSelectedAppCommand.Execute(null);
            }
        }
    }
}
