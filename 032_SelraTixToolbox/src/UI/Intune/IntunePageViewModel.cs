/*
 * Keeps the list of Intune tenants on the Intune page and handles adding, opening, closing and
 * signing out of them. The list is built from the configured accounts. Each IntuneTenant receives
 * this view model's open, close and delete commands, so actions raised inside a tenant's view are
 * routed back here. Connections are refreshed once, on the first navigation to the page. Adding a
 * tenant connects it and drops it again if the connection fails. Signing out removes the tenant
 * and navigates back to this page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Intune;
using SelraTix.Logging;
using SelraTix.Toolbox.Config;
using SelraTix.Toolbox.UI.Intune;
using SelraTix.Toolbox.UI.Tenants;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Navigation;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntunePageViewModel : ObservableRecipient, INavigableViewModel
{
    private readonly MptAppSettings _settings;
    private readonly IDialogManager _dialogManager;
    private readonly INavigationService _navigationService;
    private readonly IUIDispatcher _uiDispatcher;
    private readonly IIntunewinFileBuilder _intunewinFileBuilder;
    
    [ObservableProperty]
    public partial ObservableCollection<IntuneTenant> Tenants { get; set; }
    /// <summary>
    /// Set on the first OnNavigatedTo so that later returns to the page, such as through
    /// CloseTenant, do not refresh every connection again.
    /// </summary>
    private bool _initialized;

    public IntunePageViewModel(MptAppSettings settings, IDialogManager dialogManager, INavigationService navigationService, IUIDispatcher uiDispatcher, IIntunewinFileBuilder intunewinFileBuilder)
    {
        _settings = settings;
        _dialogManager = dialogManager;
        _navigationService = navigationService;
        _uiDispatcher = uiDispatcher;
        _intunewinFileBuilder = intunewinFileBuilder;
 
        // Accounts may be null, and the ?? [] fallback then gives an empty tenant list instead of
        // throwing.
        List<SelraTix.Intune.Config.IntuneAccountSettings>? tenants = settings.Intune.Auth.Accounts;
        var tenantsView = tenants?.Select(intuneTenantSettings =>
            {
                return new IntuneTenant(settings, intuneTenantSettings, dialogManager, navigationService, uiDispatcher, intunewinFileBuilder, OpenTenantCommand, CloseTenantCommand, DeleteTenantCommand);
            }) 
            ?? [];
        
        // The spread copies the projected tenants into an ObservableCollection, so later Add and
        // Remove calls raise change notifications for the bound list.
        Tenants = [.. tenantsView];
    }

    public void OnNavigatedTo()
    {
        if (_initialized == false)
        {
            _initialized = true;
            
            foreach (var tenant in Tenants)
            {
                tenant.RefreshConnection(); 
            }
        }
    }

    [RelayCommand]
    private async Task Add()
    {
        // The new account is seeded from the Intune settings, and it keeps those values when
        // ShowSettingsOnAddTenant is false and no dialog is shown.
        var accountSettings = new SelraTix.Intune.Config.IntuneAccountSettings(_settings.Intune);

        if (_settings.UI.ShowSettingsOnAddTenant == true)
        {
            var createProfile = new IntuneTenantEdit(_settings, accountSettings, true);
                        
            // Any result other than Primary, such as cancel or close, stops here before anything
            // is added.
            if (await _dialogManager.ShowDialogAsync(createProfile) != 
                Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            {
                return;
            }
            
            accountSettings.TenantId = createProfile.TenantId;
            accountSettings.ApplicationId = createProfile.ApplicationId;
            accountSettings.Scopes = createProfile.Scopes;
        }
        
        var tenant = new IntuneTenant(_settings, accountSettings, _dialogManager, _navigationService, _uiDispatcher, _intunewinFileBuilder, OpenTenantCommand, CloseTenantCommand, DeleteTenantCommand);
        // The tenant is added before Connect, so it appears in the list while connecting. If its
        // Status ends as Error, it is removed again and the error text is shown.
        Tenants.Add(tenant);

        await tenant.Connect();

        if (tenant.Status == EntraIDTenant.TenantStatus.Error)
        {
            Tenants.Remove(tenant);
            await _dialogManager.ShowDialogAsync("Connection failed", tenant.ConnectionError, null, "Ok");
        }
    }

    [RelayCommand]
    private void OpenTenant(IntuneTenant tenant)
    {
        _navigationService.Navigate(tenant);
    }

    [RelayCommand]
    private void CloseTenant()
    {
        _navigationService.Navigate(this);
    }

    /// <summary>
    /// The command is only enabled through CanDeleteTenant, so a tenant with an app upload still
    /// processing cannot be signed out.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanDeleteTenant))]
    private async Task DeleteTenant(IntuneTenant tenant)
    {
        var result = await _dialogManager.ShowDialogAsync("Sign out", $"Are you sure you want to sign out of \"{tenant.TenantName}\" tenant from SelraTix Toolbox?", "Yes", "No");
        if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
        {
            // Sign-out is awaited before removal. Navigating to this page afterwards leaves no
            // view open for the tenant that was removed.
            await tenant.SignOut();
            Tenants.Remove(tenant);
            _navigationService.Navigate(this);
        }
    }

    private bool CanDeleteTenant(IntuneTenant tenant)
    {
        // A null parameter, for example before a binding supplies a tenant, disables the command.
        if (tenant != null)
        {
            return !tenant.Upload.Apps.Any(_ => _.IsProcessing);
        }
        return false;
    }
}
