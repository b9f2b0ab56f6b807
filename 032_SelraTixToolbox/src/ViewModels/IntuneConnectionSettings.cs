/*
 * Backs a dialog for editing the Intune application ID, tenant and scopes. The public constructor
 * loads the current and default values from settings and joins scope lists with ';'. Each edit
 * command copies this instance through the private constructor and shows the copy as the dialog
 * content, so input in a cancelled dialog never reaches this instance. On Save, each blank field
 * falls back to its default, and the values are written into the settings, persisted and copied
 * back here.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.Toolbox.Config;
using Wpf.Ui;
using Wpf.Ui.Controls;
using Wpf.Ui.Extensions;

namespace SelraTix.Toolbox.ViewModels
{
    internal partial class IntuneConnectionSettings : ObservableObject
    {
        private readonly MptAppSettings _mptAppSettings;

        private readonly IContentDialogService _contentDialogService;
        
        [ObservableProperty]
        private string _applicationId;

        [ObservableProperty]
        private string _defaultApplicationId;

        [ObservableProperty]
        private string _tenantId;

        [ObservableProperty]
        private string _defaultTenantId;

        [ObservableProperty]
        private string _scopes;

        [ObservableProperty]
        private string _defaultScopes;

        /// <summary>
        /// Only EditFullConnectionSettings sets this to true. The public constructor leaves it
        /// false, and the copying constructor does not copy it.
        /// </summary>
        [ObservableProperty]
        private bool _allowEditScopes;

        public IntuneConnectionSettings(MptAppSettings mptAppSettings, IContentDialogService contentDialogService)
        {
            _mptAppSettings = mptAppSettings;
            _contentDialogService = contentDialogService;

            ApplicationId = mptAppSettings.Intune.Auth.ClientId;
            DefaultApplicationId = mptAppSettings.Intune.Auth.DefaultClientId;
            TenantId = mptAppSettings.Intune.Auth.TenantId;
            DefaultTenantId = mptAppSettings.Intune.Auth.DefaultTenantId;
            // Scopes are shown as one string, for example ["a","b"] becomes "a;b";
            // DoEditConnectionSettings splits on ';' to reverse this.
            Scopes = string.Join(";", mptAppSettings.Intune.Auth.Scopes);
            DefaultScopes = string.Join(";", mptAppSettings.Intune.Auth.DefaultScopes);
        }

        /// <summary>
        /// Copying constructor that takes the instance being edited as `self`. It is used only by
        /// the edit commands to give the dialog its own copy.
        /// </summary>
        private IntuneConnectionSettings(IntuneConnectionSettings self, MptAppSettings mptAppSettings, IContentDialogService contentDialogService)
        {
            _mptAppSettings = mptAppSettings;
            _contentDialogService = contentDialogService;

            ApplicationId = self.ApplicationId;
            DefaultApplicationId = self.DefaultApplicationId;
            TenantId = self.TenantId;
            DefaultTenantId = self.DefaultTenantId;
            Scopes = self.Scopes;
            DefaultScopes = self.DefaultScopes;
        }

        [RelayCommand]
        private async Task EditPartialConnectionSettings()
        {
            // Partial edit: the copy keeps AllowEditScopes false.
            var intuneConnectionSettings = new IntuneConnectionSettings(this, _mptAppSettings, _contentDialogService);
            await DoEditConnectionSettings(intuneConnectionSettings);
        }

        [RelayCommand]
        private async Task EditFullConnectionSettings()
        {
            // Full edit: the same copy, but with scope editing allowed.
            var intuneConnectionSettings = new IntuneConnectionSettings(this, _mptAppSettings, _contentDialogService)
            {
                AllowEditScopes = true
            };
            await DoEditConnectionSettings(intuneConnectionSettings);
        }

        private async Task DoEditConnectionSettings(IntuneConnectionSettings intuneConnectionSettings)
        {
            var result = await _contentDialogService.ShowSimpleDialogAsync(
                new SimpleContentDialogCreateOptions()
                {
                    Title = "Edit Intune connection settings",
                    Content = intuneConnectionSettings,
                    PrimaryButtonText = "Save",
                    CloseButtonText = "Cancel"
                });

            // Only the primary Save button applies changes; Cancel or any other close discards the
            // copy.
            if (result == ContentDialogResult.Primary)
            {
                // Each field falls back on its own, so a blank application ID takes
                // DefaultClientId while a filled-in tenant is kept.
                var applicationId = intuneConnectionSettings.ApplicationId.IsNotEmpty()
                    ? intuneConnectionSettings.ApplicationId
                    : _mptAppSettings.Intune.Auth.DefaultClientId;
                var tenantId = intuneConnectionSettings.TenantId.IsNotEmpty()
                    ? intuneConnectionSettings.TenantId
                    : _mptAppSettings.Intune.Auth.DefaultTenantId;
                // Split keeps empty entries: "a;;b" gives ["a","","b"], and a trailing ';' adds an
                // empty last scope. Blank input uses a new array copied from the default scopes.
                var scopes = intuneConnectionSettings.Scopes.IsNotEmpty()
                    ? intuneConnectionSettings.Scopes.Split(';')
                    : _mptAppSettings.Intune.Auth.DefaultScopes.ToArray();

                // Writes into the shared settings object and then persists the Intune section.
                _mptAppSettings.Intune.Auth.ClientId = applicationId;
                _mptAppSettings.Intune.Auth.TenantId = tenantId;
                _mptAppSettings.Intune.Auth.Scopes = scopes;
                _mptAppSettings.Intune.Save();

                // Refreshes this instance so the next dialog starts from the saved values,
                // including the defaults that replaced blank fields.
                ApplicationId = applicationId;
                TenantId = tenantId;
                Scopes = string.Join(";", scopes);
            }
        }
    }
}
