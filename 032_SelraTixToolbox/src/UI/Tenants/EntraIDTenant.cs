/*
 * Models one Entra ID tenant connection as a bindable view model. Connect, ReConnect and
 * RefreshConnection each go through AttemptConnection, which lets only one authentication task run
 * at a time, and every result then passes through OnConnection to either the success path or the
 * error path. On success the tenant's display name and square logo are fetched through a Graph
 * client, the account details are copied into observable properties, the subclass hooks run, and
 * Status becomes Connected; a failure sets ConnectionError and Status Error. The Graph client gets
 * its bearer token from a nested provider that asks the authentication provider for the last
 * cached authentication on each request.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.WinUI.Commons.Navigation;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.Identity.Client;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Authentication;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace SelraTix.Toolbox.UI.Tenants;

internal abstract partial class EntraIDTenant : ObservableObject, INavigableViewModel
{
    private const string GenericConnectionErrorMessage = "Authentication failed.";
    private const string DuplicateConnectionErrorMessage = "The last authentication attempt resulted in a duplicate connection.";

    /// <summary>
    /// Guards the check-and-replace of _lastAuthenticationAttempt, so two commands cannot both see
    /// a finished task and both start an attempt.
    /// </summary>
    private readonly object _lastAuthenticationAttemptLock = new();
    private readonly IAccessTokenProvider _silentAccessTokenProvider;
    private readonly ITenantAuthenticationProvider _authenticationProvider;
    private readonly GraphServiceClient _graphServiceClient;
    /// <summary>
    /// Starts as an already completed null task so the first call to AttemptConnection passes its
    /// in-progress check.
    /// </summary>
    private Task<AuthenticationResult?> _lastAuthenticationAttempt;

    [ObservableProperty]
    private string _accountIdentifier;

    [ObservableProperty]
    private string _tenantId;

    /// <summary>
    /// Header returns TenantName, so a name change must also raise a notification for Header.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Header))]
    private string _tenantName;

    [ObservableProperty]
    private string _userName;

    [ObservableProperty]
    private byte[]? _logo;

    [ObservableProperty]
    private TenantStatus _status;

    [ObservableProperty]
    private string? _connectionError;

    public EntraIDTenant(ITenantAuthenticationProvider authenticationProvider)
    {
        _authenticationProvider = authenticationProvider;
        // The token provider keeps a reference to this tenant so it can reach the authentication
        // provider and report token failures through OnUnsuccessfulConnection.
        _silentAccessTokenProvider = new SilentAccessTokenProvider(this);
        // Built once per tenant; every Graph request asks _silentAccessTokenProvider for a token
        // and never triggers an interactive sign-in from here.
        _graphServiceClient = new GraphServiceClient(new BaseBearerTokenAuthenticationProvider(_silentAccessTokenProvider));
        _lastAuthenticationAttempt = Task.FromResult<AuthenticationResult?>(null);
        // Sets the backing field directly, so no change notification is raised during
        // construction.
        _status = TenantStatus.NotConnected;
    }

    public ITenantAuthenticationProvider AuthenticationProvider => _authenticationProvider;

    public IAccessTokenProvider SilentATP => _silentAccessTokenProvider;

    public GraphServiceClient GraphServiceClient => _graphServiceClient;

    public string Header => TenantName;

    [RelayCommand]
    internal async Task<AuthenticationResult?> Connect()
    {
        // Always signs in interactively; a second call while an attempt is still running throws
        // InvalidOperationException from AttemptConnection instead of opening another sign-in.
        return await AttemptConnection(async () =>
        {
            try
            {
                Status = TenantStatus.Connecting;

                // Placeholder shown while waiting; the success path replaces it with the display
                // name or "-", and on failure it stays.
                if (TenantName.IsEmpty())
                {
                    TenantName = "Connecting...";
                }

                if (UserName.IsEmpty())
                {
                    UserName = string.Empty;
                }

                var authenticationResult = await _authenticationProvider.SignIn();
                await OnConnection(authenticationResult);
                return authenticationResult;
            }

            catch (Exception e)
            {
                // Failures from sign-in or from the success handling end as Error status with the
                // exception message, and the command returns null instead of rethrowing.
                await OnUnsuccessfulConnection(e.Message);
                Logger.Error(GenericConnectionErrorMessage, e);
                return null;
            }
        });
    }

    [RelayCommand]
    internal async Task<AuthenticationResult?> ReConnect()
    {
        return await AttemptConnection(async () =>
        {
            try
            {
                Status = TenantStatus.Connecting;

                AuthenticationResult? authenticationResult = null;

                // Any exception from the silent lookup is discarded so the interactive sign-in
                // below still runs.
                try
                {
                    authenticationResult = await _authenticationProvider.GetLastAuthentication();
                }
                catch
                {
                }

                // Interactive sign-in happens only when the cached lookup returned null or threw.
                authenticationResult ??= await _authenticationProvider.SignIn();
                await OnConnection(authenticationResult);
                return authenticationResult;
            }

            catch (Exception e)
            {
                await OnUnsuccessfulConnection(e.Message);
                Logger.Error(GenericConnectionErrorMessage, e);
                return null;
            }
        });
    }

    /// <summary>
    /// Never signs in interactively: a null from GetLastAuthentication goes through OnConnection
    /// and ends as Error with the generic message.
    /// </summary>
    internal async Task<AuthenticationResult?> RefreshConnection()
    {
        return await AttemptConnection(async () =>
        {
            Status = TenantStatus.Connecting;

            try
            {
                var authenticationResult = await _authenticationProvider.GetLastAuthentication();
                await OnConnection(authenticationResult);
                return authenticationResult;
            }
            catch (Exception e)
            {
                await OnUnsuccessfulConnection(e.Message);
                Logger.Error(GenericConnectionErrorMessage, e);
                return null;
            }
        });
    }

    [RelayCommand]
    internal virtual async Task SignOut()
    {
        // Provider sign-out runs first; if it throws, the subclass cleanup and the status change
        // are skipped.
        await _authenticationProvider.SignOut();
        await OnSignOutAsync();
        Status = TenantStatus.NotConnected;
    }

    /// <summary>
    /// Returns null for a missing or zero-length stream, so Logo is null rather than an empty
    /// array.
    /// </summary>
    private static byte[]? LogoStreamToBytes(Stream? logoStream)
    {
        if (logoStream == null)
        {
            return null;
        }

        using var ms = new MemoryStream();
        
        logoStream.CopyTo(ms);
        ms.Position = 0;

        if (ms.Length == 0)
        {
            return null;
        }

        return ms.ToArray();
    }

    /// <summary>
    /// The delegate is invoked inside the lock, so it runs up to its first await there, which is
    /// why Status is already Connecting when the call returns. A faulted or cancelled earlier
    /// attempt counts as completed and does not block a new one.
    /// </summary>
    private Task<AuthenticationResult?> AttemptConnection(Func<Task<AuthenticationResult?>> attempt)
    {
        lock (_lastAuthenticationAttemptLock)
        {
            if (!_lastAuthenticationAttempt.IsCompleted)
            {
                throw new InvalidOperationException("Another authentication request already in progress.");
            }

            _lastAuthenticationAttempt = attempt.Invoke();
        }

        return _lastAuthenticationAttempt;
    }

    /// <summary>
    /// A null result gives the generic error; a duplicate account gives the duplicate message and
    /// skips the success hooks entirely.
    /// </summary>
    private async Task OnConnection(AuthenticationResult? authenticationResult)
    {
        if (authenticationResult != null)
        {
            if (IsDuplicateAccount(authenticationResult))
            {
                await OnUnsuccessfulConnection(DuplicateConnectionErrorMessage);
            }
            else
            {
                await OnSuccessfulConnection(authenticationResult);
            }
        }
        else
        {
            await OnUnsuccessfulConnection(GenericConnectionErrorMessage);
        }
    }

    /// <summary>
    /// The organization, logo and subclass tasks all start before any is awaited, so they run
    /// concurrently. Logo and organization failures are only logged, leaving Logo null and
    /// TenantName "-", but an exception from the subclass hook propagates to the calling command's
    /// catch. Status becomes Connected last, after every property and both hooks are done.
    /// </summary>
    private async Task OnSuccessfulConnection(AuthenticationResult authenticationResult)
    {
        // async prefetch tenant name
        var organizationTask = _graphServiceClient.Organization[authenticationResult.TenantId].GetAsync(x =>
        {
            // Limits the organization query to the display name.
            x.QueryParameters.Select = new string[] { "DisplayName" };
        });

        // Requests the square logo of the "default" branding localization.
        var logoTask = _graphServiceClient.Organization[authenticationResult.TenantId].Branding.Localizations["default"].SquareLogo.GetAsync();
        var onSuccessfulAuthenticationTask = OnSuccessfulAuthenticationAsync(authenticationResult);

        byte[]? logoData = null;

        try
        {
            using var logo = await logoTask;
            logoData = LogoStreamToBytes(logo);
        }
        catch (Exception e)
        {
            Logger.Error("Failed to resolve information about the branding.", e);
        }

        Organization? organization = null;

        try
        {
            organization = await organizationTask;
        }
        catch (Exception e)
        {
            Logger.Error("Failed to resolve information about the organization.", e);
        }

        // Properties are assigned together only after both fetches settle, so bindings never see
        // the new tenant id with the old name or logo.
        Logo = logoData;
        TenantId = authenticationResult.TenantId;
        TenantName = organization?.DisplayName ?? "-";
        AccountIdentifier = authenticationResult.Account.HomeAccountId.Identifier;
        UserName = authenticationResult.Account.Username;
        
        await onSuccessfulAuthenticationTask;
        OnSuccessfulAuthentication(authenticationResult);

        Status = TenantStatus.Connected;
    }

    private async Task OnUnsuccessfulConnection(string error)
    {
        // The subclass hook runs before ConnectionError and Status change.
        await OnUnsuccessfulAuthenticationAsync();
        // A null message stays null; otherwise surrounding whitespace is removed.
        ConnectionError = error?.Trim();
        Status = TenantStatus.Error;
    }

    protected abstract Task OnSuccessfulAuthenticationAsync(AuthenticationResult authenticationResult);

    protected abstract void OnSuccessfulAuthentication(AuthenticationResult authenticationResult);

    protected abstract Task OnUnsuccessfulAuthenticationAsync();

    protected abstract Task OnSignOutAsync();

    /// <summary>
    /// Declared nullable, but OnConnection calls it only with a non-null result.
    /// </summary>
    protected abstract bool IsDuplicateAccount(AuthenticationResult? authenticationResult);

    internal enum TenantStatus
    {
        NotConnected,
        Connecting,
        Connected,
        Error,
    }

    private class SilentAccessTokenProvider : IAccessTokenProvider
    {
        private readonly EntraIDTenant _tenant;

        public SilentAccessTokenProvider(EntraIDTenant tenant)
        {
            _tenant = tenant;
        }

        public AllowedHostsValidator AllowedHostsValidator { get; }

        public async Task<string?> GetAuthorizationTokenAsync(Uri uri, Dictionary<string, object>? additionalAuthenticationContext = null, CancellationToken cancellationToken = default)
        {
            try
            {
                // Each Graph request resolves a fresh token this way; a null authentication gives
                // a null token.
                var authenticationResult = await _tenant._authenticationProvider.GetLastAuthentication();
                return authenticationResult?.AccessToken;
            }
            catch (Exception e)
            {
                // Marks the tenant as Error and rethrows so the Graph call fails too; this path
                // bypasses AttemptConnection and its lock.
                await _tenant.OnUnsuccessfulConnection(e.Message);
                throw;
            }
        }
    }
}
