/*
 * Turns the saved PMPC accounts into a bindable list of tenants and lets the user add or sign out
 * of tenants. Each tenant in the list is subscribed so that any change to its Status makes
 * DeleteTenantCommand re-check CanDeleteTenant. Tenant connections are refreshed only on the first
 * OnNavigatedTo. A tenant added by AddTenant stays in the list only if its first Connect does not
 * end in Error.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

using SelraTix.Toolbox.Config;
using SelraTix.Toolbox.UI.Tenants;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Navigation;

using Microsoft.UI.Xaml.Controls;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SelraTix.Toolbox.UI.PMPC;

internal partial class PMPCPageViewModel : ObservableRecipient, INavigableViewModel
{
    [ObservableProperty]
    [MustInitialize]
    public partial ObservableCollection<PMPCTenant> Tenants { get; set; }

    private readonly IDialogManager _dialogManager;
    private readonly INavigationService _navigationService;
    private readonly IPMPCTenantFactory _tenantFactory;

    private bool _initialized;

    public PMPCPageViewModel(MptAppSettings mptAppSettings, IDialogManager dialogManager, INavigationService navigationService, IPMPCTenantFactory tenantFactory)
    {
        _dialogManager = dialogManager;
        _navigationService = navigationService;
        _tenantFactory = tenantFactory;

        // If Accounts is null, this falls back to an empty sequence, so the page starts with no
        // tenants rather than failing.
        var tenants = mptAppSettings.PMPC.Accounts?.Select(account => _tenantFactory.Create(account)) ?? [];
        var tenantCollection = new ObservableCollection<PMPCTenant>();
        foreach (var tenant in tenants)
            tenantCollection.Add(tenant);
        Tenants = tenantCollection;

        // This subscription keeps the delete button in step with each tenant's connection state.
        foreach (var tenant in Tenants)
            tenant.PropertyChanged += Tenant_PropertyChanged;
    }

    public void OnNavigatedTo()
    {
        // Because of this flag, navigations after the first one do not reconnect tenants. That
        // includes the Navigate(this) call that DeleteTenant makes.
        if (!_initialized)
        {
            _initialized = true;
            foreach (var tenant in Tenants)
            {
                tenant.RefreshConnection();
            }
        }
    }

    [RelayCommand]
    private async Task AddTenant()
    {
        // The new tenant starts from blank settings and is added to the list before connecting, so
        // it is visible while it connects.
        var tenant = _tenantFactory.Create(new PMPCAccountSettings());
        Tenants.Add(tenant);

        await tenant.AuthenticationProvider.SignOutAll();
        await tenant.Connect();

        // A failed tenant is removed and is never subscribed, so only tenants that connected get
        // the Status handler.
        if (tenant.Status is EntraIDTenant.TenantStatus.Error)
        {
            Tenants.Remove(tenant);

            await _dialogManager.ShowDialogAsync("Connection failed", tenant.ConnectionError, closeButtonLabel: "Ok");
        }
        else
        {
            tenant.PropertyChanged += Tenant_PropertyChanged;
            DeleteTenantCommand.NotifyCanExecuteChanged();
        }
    }

    [RelayCommand(CanExecute = nameof(CanDeleteTenant))]
    private async Task DeleteTenant(PMPCTenant tenant)
    {
        // A null parameter does nothing. CanDeleteTenant also disables the command for null.
        if (tenant is not null)
        {
            var result = await _dialogManager.ShowDialogAsync("Sign out", $"Are you sure you want to sign out of \"{tenant.TenantName}\" tenant from SelraTix Toolbox?", "Yes", "No");

            if (result is ContentDialogResult.Primary)
            {
                await tenant.SignOut();

                // The handler is removed after SignOut and before Remove, so a tenant that has
                // left the list no longer raises command notifications.
                tenant.PropertyChanged -= Tenant_PropertyChanged;

                Tenants.Remove(tenant);

                _navigationService.Navigate(this);
            }
        }
    }

    private bool CanDeleteTenant(PMPCTenant tenant)
    {
        if (tenant is null)
            return false;

        // A tenant that is connecting cannot be deleted; every other status allows it.
        return tenant.Status is not EntraIDTenant.TenantStatus.Connecting;
    }

    private void Tenant_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(PMPCTenant.Status))
        {
            DeleteTenantCommand.NotifyCanExecuteChanged();
        }
    }
}
