/*
 * Represents one PMPC account as an Entra ID tenant and keeps it in step with the shared
 * PMPCSettings list of accounts. The constructor copies the saved account fields into the tenant
 * and reads the application id and scopes from a PMPCAuthenticationProvider keyed by the account
 * identifier. The overridden hooks do the account-specific work. After authentication, the
 * available companies are loaded and the account details are written back and saved. A failed
 * authentication clears the broker authentication. Signing out also disposes company apps and
 * removes the account entry. The _pmpcAccountSettings object itself is what gets stored in the
 * settings list, so changes to it change the saved entry.
 */
using System.Collections.ObjectModel;

using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Telemetry;
using SelraTix.Toolbox.Config;
using SelraTix.Toolbox.UI.Tenants;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Navigation;

using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Controls;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using pmpc.appcatbroker.sdk.Services;

namespace SelraTix.Toolbox.UI.PMPC;

[ObservableRecipient]
internal partial class PMPCTenant : EntraIDTenant
{
    /// <summary>
    /// These are read-only pass-throughs of the injected services and the account settings object.
    /// </summary>
    public PMPCAccountSettings PmpcAccountSettings => _pmpcAccountSettings;
    public IDialogManager DialogManager => _dialogManager;
    public INavigationService NavigationService => _navigationService;
    public IUIDispatcher UIDispatcher => _uiDispatcher;
    public ITelemetryProvider TelemetryProvider => _telemetryProvider;
    public LicenseManager LicenseManager => _licenseManager;

    private readonly PMPCSettings _pmpcSettings;
    private readonly PMPCAccountSettings _pmpcAccountSettings;
    private readonly IDialogManager _dialogManager;
    private readonly INavigationService _navigationService;
    private readonly IUIDispatcher _uiDispatcher;
    private readonly IAppCatBroker _appCatBroker;
    private readonly LicenseManager _licenseManager;
    private readonly ITelemetryProvider _telemetryProvider;

    [ObservableProperty]
    [MustInitialize]
    public partial string ApplicationId { get; set; }

    [ObservableProperty]
    [MustInitialize]
    public partial string[] GraphApiScopes { get; set; }

    [ObservableProperty]
    [MustInitialize]
    public partial string[] PmpcApiScopes { get; set; }

    [ObservableProperty]
    public partial bool IsExpanded { get; set; }

    [ObservableProperty]
    [MustInitialize]
    public partial ObservableCollection<PMPCCompany> Companies { get; set; }

    public PMPCTenant(
        PMPCSettings pmpcSettings,
        PMPCAccountSettings pmpcAccountSettings,
        IDialogManager dialogManager,
        INavigationService navigationService,
        IUIDispatcher uiDispatcher,
        IAppCatBroker appCatBroker,
        LicenseManager licenseManager,
        ITelemetryProvider telemetryProvider
    )
        : base(new PMPCAuthenticationProvider(pmpcAccountSettings.AccountIdentifier))
    {
        _pmpcSettings = pmpcSettings;
        _pmpcAccountSettings = pmpcAccountSettings;
        _dialogManager = dialogManager;
        _navigationService = navigationService;
        _uiDispatcher = uiDispatcher;
        _appCatBroker = appCatBroker;
        _licenseManager = licenseManager;
        _telemetryProvider = telemetryProvider;

        AccountIdentifier = pmpcAccountSettings.AccountIdentifier;
        TenantName = pmpcAccountSettings.TenantName;
        TenantId = pmpcAccountSettings.TenantId;
        UserName = pmpcAccountSettings.UserName;
        Logo = pmpcAccountSettings.Logo;

        // ApplicationId and the two scope arrays are filled only when the provider is a
        // PMPCAuthenticationProvider.
        if (AuthenticationProvider is PMPCAuthenticationProvider pmpcAuthenticationProvider)
        {
            ApplicationId = pmpcAuthenticationProvider.ApplicationId;
            GraphApiScopes = pmpcAuthenticationProvider.GraphApiScopes;
            PmpcApiScopes = pmpcAuthenticationProvider.PmpcApiScopes;
        }
    }

    protected override async Task OnSuccessfulAuthenticationAsync(Microsoft.Identity.Client.AuthenticationResult authenticationResult)
    {
        var companies = await _appCatBroker.GetAvailableCompaniesAsync();

        // There are three outcomes. A success with at least one company replaces Companies with
        // new wrappers. A failure throws and wraps the broker's exception. A success with no
        // companies throws with guidance for the user.
        if (companies.IsSuccess && companies.Value.IsNotEmpty())
        {
            Companies = [.. companies.Value.Select(comp => new PMPCCompany(this, comp))];
        }
        else if (companies.IsFailure)
        {
            throw new EntraIdAuthenticationException("Failed to retrieve available companies.", companies.Error.Exception);
        }
        else
        {
            throw new EntraIdAuthenticationException("No companies found for this account. Please visit https://portal.appcatalog-vendor.example to create a company.");
        }
    }

    protected override void OnSuccessfulAuthentication(Microsoft.Identity.Client.AuthenticationResult authenticationResult)
    {
        // TenantId is taken from the authentication result, while the other fields come from the
        // tenant's current properties.
        _pmpcAccountSettings.TenantName = TenantName;
        _pmpcAccountSettings.TenantId = authenticationResult.TenantId;
        _pmpcAccountSettings.AccountIdentifier = AccountIdentifier;
        _pmpcAccountSettings.UserName = UserName;
        _pmpcAccountSettings.Logo = Logo;

        // The Accounts list is created when missing. The Contains check stops a tenant that
        // authenticates more than once from adding its entry twice.
        _pmpcSettings.Accounts ??= [];

        if (!_pmpcSettings.Accounts.Contains(_pmpcAccountSettings))
        {
            _pmpcSettings.Accounts.Add(_pmpcAccountSettings);
        }

        _pmpcSettings.Save();
    }

    protected override async Task OnUnsuccessfulAuthenticationAsync()
    {
        await _appCatBroker.ClearAuthenticationAsync();
        // The tenant is left expanded after a failed authentication.
        IsExpanded = true;
    }

    protected override async Task OnSignOutAsync()
    {
        await _appCatBroker.ClearAuthenticationAsync();

        // Companies can be null if authentication never succeeded, so disposal is skipped in that
        // case.
        if (Companies is not null)
        {
            foreach (var app in Companies.SelectMany(company => company.Apps))
            {
                app.Dispose();
            }
        }

        // The removal result is discarded, and the settings are saved whether or not an entry was
        // removed.
        _ = _pmpcSettings.Accounts.Remove(_pmpcAccountSettings);

        _pmpcSettings.Save();
    }

    protected override bool IsDuplicateAccount(Microsoft.Identity.Client.AuthenticationResult authenticationResult)
    {
        // An empty account list can never contain a duplicate.
        if (_pmpcSettings.Accounts.IsEmpty())
        {
            return false;
        }

        // The tenant's own entry is excluded by reference, so re-authenticating the same account
        // is not a duplicate. For example, if the list holds this tenant's entry "A" and another
        // entry "A", the result is true. If only this tenant's "A" is present, the result is
        // false.
        return _pmpcSettings.Accounts
            .Where(acc => !ReferenceEquals(acc, _pmpcAccountSettings))
            .Any(acc => acc.AccountIdentifier == authenticationResult.Account.HomeAccountId.Identifier);
    }
}
