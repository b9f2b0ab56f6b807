/*
 * Builds PMPCTenant instances for the page view model. It holds the injected services and the app
 * settings once and hands each new tenant the PMPC section of those settings. Because every tenant
 * receives that same section, additions, removals and saves from any tenant act on one shared
 * account list.
 */
using SelraTix.Licensing;
using SelraTix.Telemetry;
using SelraTix.Toolbox.Config;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Navigation;

using pmpc.appcatbroker.sdk.Services;

namespace SelraTix.Toolbox.UI.PMPC;

internal class PMPCTenantFactory : IPMPCTenantFactory
{
    private readonly MptAppSettings _mptAppSettings;
    private readonly IDialogManager _dialogManager;
    private readonly INavigationService _navigationService;
    private readonly IUIDispatcher _uiDispatcher;
    private readonly IAppCatBroker _appCatBroker;
    private readonly LicenseManager _licenseManager;
    private readonly ITelemetryProvider _telemetryProvider;

    public PMPCTenantFactory(
        MptAppSettings mptAppSettings,
        IDialogManager dialogManager,
        INavigationService navigationService,
        IUIDispatcher uiDispatcher,
        IAppCatBroker appCatBroker,
        LicenseManager licenseManager,
        ITelemetryProvider telemetryProvider
    )
    {
        _mptAppSettings = mptAppSettings;
        _dialogManager = dialogManager;
        _navigationService = navigationService;
        _uiDispatcher = uiDispatcher;
        _appCatBroker = appCatBroker;
        _licenseManager = licenseManager;
        _telemetryProvider = telemetryProvider;
    }

    public PMPCTenant Create(PMPCAccountSettings settings)
    {
        // Each call returns a new tenant. The settings object is passed as-is, and that tenant
        // later mutates it and may store it in the shared list.
        return new PMPCTenant(_mptAppSettings.PMPC, settings, _dialogManager, _navigationService, _uiDispatcher, _appCatBroker, _licenseManager, _telemetryProvider);
    }
}
