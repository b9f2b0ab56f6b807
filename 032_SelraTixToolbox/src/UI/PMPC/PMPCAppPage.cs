namespace SelraTix.Toolbox.UI.PMPC
{
    public sealed partial class PMPCAppPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        /// <summary>
        /// Code-behind for the app detail page; all state lives in the PMPCApp passed as the
        /// navigation parameter.
        /// </summary>
        public PMPCAppPage()
        {
            InitializeComponent();
        }

        internal PMPCApp ViewModel { get; private set; }
        protected override void OnNavigatedTo(global::Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            // A parameter of another type leaves ViewModel null, so the x:Bind paths resolve
            // nothing.
            ViewModel = e.Parameter as PMPCApp;
            // x:Bind is compiled and not driven by DataContext, so bindings must be refreshed by
            // hand after ViewModel is replaced.
            Bindings.Update();
        }

        protected override void OnNavigatedFrom(global::Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            // Clearing and re-updating releases the page's bindings to the view model once the
            // page is left.
            ViewModel = null;
            Bindings.Update();
        }

        private void EscapeKeyboardAccelerator_Invoked(global::Microsoft.UI.Xaml.Input.KeyboardAccelerator sender, global::Microsoft.UI.Xaml.Input.KeyboardAcceleratorInvokedEventArgs args)
        {
            args.Handled = true;
            CloseAppTenant();
        }

        private void BackKeyboardAccelerator_Invoked(global::Microsoft.UI.Xaml.Input.KeyboardAccelerator sender, global::Microsoft.UI.Xaml.Input.KeyboardAcceleratorInvokedEventArgs args)
        {
            args.Handled = true;
            CloseAppTenant();
        }

        private void CloseAppTenant()
        {
            // CanExecute is checked first, so the key does nothing while closing is not allowed.
            if (ViewModel.CloseCommand.CanExecute(null))
            {
                ViewModel.CloseCommand.Execute(null);
            }
        }
    }
}
