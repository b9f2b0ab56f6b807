namespace SelraTix.Toolbox.UI.PMPC
{
    public sealed partial class PMPCCompanyPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        private const string IsClickEnabledCallbackToken = "IsClickEnabledCallbackToken";

        public PMPCCompanyPage()
        {
            this.InitializeComponent();
        }

        internal PMPCCompany ViewModel { get; private set; }

        protected override void OnNavigatedTo(global::Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            // A parameter that is not a PMPCCompany leaves ViewModel null, and the shortcut
            // handlers then throw.
            ViewModel = e.Parameter as PMPCCompany;
            Bindings.Update();
        }

        protected override void OnNavigatedFrom(global::Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            // Clearing the view model and updating bindings detaches this page's bindings from it
            // after navigation away.
            ViewModel = null;
            Bindings.Update();
        }

        private void F5KeyboardAccelerator_Invoked(global::Microsoft.UI.Xaml.Input.KeyboardAccelerator sender, global::Microsoft.UI.Xaml.Input.KeyboardAcceleratorInvokedEventArgs args)
        {
            args.Handled = true;
            // The current filter text is passed so a refresh applies the same filter the user
            // sees.
            if (ViewModel.RefreshCommand.CanExecute(FilterTextBox.Text))
            {
                ViewModel.RefreshCommand.Execute(FilterTextBox.Text);
            }
        }

        private void EscapeKeyboardAccelerator_Invoked(global::Microsoft.UI.Xaml.Input.KeyboardAccelerator sender, global::Microsoft.UI.Xaml.Input.KeyboardAcceleratorInvokedEventArgs args)
        {
            args.Handled = true;
            CloseSelectedTenant();
        }

        /// <summary>
        /// Back is left to the filter box while it has focus, so deleting text there never closes
        /// the view.
        /// </summary>
        private void BackKeyboardAccelerator_Invoked(global::Microsoft.UI.Xaml.Input.KeyboardAccelerator sender, global::Microsoft.UI.Xaml.Input.KeyboardAcceleratorInvokedEventArgs args)
        {
            if (FilterTextBox.FocusState != global::Microsoft.UI.Xaml.FocusState.Unfocused)
            {
                return;
            }

            args.Handled = true;
            CloseSelectedTenant();
        }

        private void ControlFKeyboardAccelerator_Invoked(global::Microsoft.UI.Xaml.Input.KeyboardAccelerator sender, global::Microsoft.UI.Xaml.Input.KeyboardAcceleratorInvokedEventArgs args)
        {
            args.Handled = true;
            FilterTextBox.Focus(global::Microsoft.UI.Xaml.FocusState.Keyboard);
            // Selecting all lets typing replace the previous filter at once.
            FilterTextBox.SelectAll();
        }

        private void CloseSelectedTenant()
        {
            if (ViewModel.CloseCommand.CanExecute(null))
            {
                ViewModel.CloseCommand.Execute(null);
            }
        }

        private void PMPCAppSettingsCard_Loaded(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            var settingsCard = (global::CommunityToolkit.WinUI.Controls.SettingsCard)sender;
            // When a card stops being clickable while pointer-over or pressed, it can stay in that
            // visual state; forcing "Normal" clears the stale highlight.
            var callbackToken = settingsCard.RegisterPropertyChangedCallback(global::CommunityToolkit.WinUI.Controls.SettingsCard.IsClickEnabledProperty, (a, dp) =>
            {
                if (!settingsCard.IsClickEnabled)
                {
                    global::Microsoft.UI.Xaml.VisualStateManager.GoToState(settingsCard, "Normal", true);
                }
            });

            // The token is kept in the card's own resources so Unloaded can find it without a
            // separate lookup table.
            settingsCard.Resources[IsClickEnabledCallbackToken] = callbackToken;
        }

        /// <summary>
        /// Cards are recycled by the ItemsRepeater, so each Loaded registers a fresh callback;
        /// removing it here keeps one live callback per card.
        /// </summary>
        private void PMPCAppSettingsCard_Unloaded(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            var settingsCard = (global::CommunityToolkit.WinUI.Controls.SettingsCard)sender;
            if (settingsCard.Resources.TryGetValue(IsClickEnabledCallbackToken, out var token) &&
                token is not null &&
                long.TryParse(token.ToString(), out var tokenLong))
            {
                settingsCard.UnregisterPropertyChangedCallback(global::CommunityToolkit.WinUI.Controls.SettingsCard.IsClickEnabledProperty, tokenLong);
            }
        }
    }
}
