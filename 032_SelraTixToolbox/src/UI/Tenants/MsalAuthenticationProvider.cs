/*
 * Wraps an MSAL public client application to provide interactive sign-in, silent token reuse and
 * sign-out for one remembered account. Construction starts binding the client's user token cache
 * to a file, and every public method awaits that task before touching the client, so a cache setup
 * failure surfaces on the first call. The stored account identifier is replaced after each
 * interactive sign-in and is then used by silent lookup and single-account sign-out.
 */
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Broker;
using Microsoft.Identity.Client.Extensions.Msal;

namespace SelraTix.Toolbox.UI.Tenants;

internal class MsalAuthenticationProvider : ITenantAuthenticationProvider
{
    private readonly IPublicClientApplication _app;
    private readonly string[] _scopes;
    private readonly string[] _extraScopesToConsent;
    private readonly Task _configureCacheTask;
    /// <summary>
    /// Not readonly because SignIn replaces it with the identifier of the account that just signed
    /// in.
    /// </summary>
    private string _accountIdentifier;

    public MsalAuthenticationProvider(string accountIdentifier, string clientId, string tenantId, string[] scopes, string[] extraScopesToConsent, string cacheDirectory, string cacheFileName)
    {
        _accountIdentifier = accountIdentifier;
        _scopes = scopes;
        _extraScopesToConsent = extraScopesToConsent;

        // Uses the Windows broker; the parent window handle is read from App.Window through a
        // delegate rather than captured here.
        _app = PublicClientApplicationBuilder.Create(clientId)
            .WithTenantId(tenantId)
            .WithBroker(new BrokerOptions(BrokerOptions.OperatingSystems.Windows))
            .WithParentActivityOrWindow(() => WinRT.Interop.WindowNative.GetWindowHandle(App.Window))
            .Build();

        // Started without awaiting; each public method awaits the stored task instead.
        _configureCacheTask = ConfigureCache(_app, cacheDirectory, cacheFileName);
    }

    public MsalAuthenticationProvider(IPublicClientApplication publicClientApplication, string accountIdentifier, string[] scopes, string[] extraScopesToConsent, string cacheDirectory, string cacheFileName)
    {
        _app = publicClientApplication;
        _accountIdentifier = accountIdentifier;
        _scopes = scopes;
        _extraScopesToConsent = extraScopesToConsent;

        _configureCacheTask = ConfigureCache(_app, cacheDirectory, cacheFileName);
    }

    public async Task<AuthenticationResult?> SignIn()
    {
        await _configureCacheTask;

        // Consent is requested for the extra scopes as well, but the returned token covers only
        // _scopes.
        AuthenticationResult authenticationResult = await _app.AcquireTokenInteractive(_scopes)
            .WithExtraScopesToConsent(_extraScopesToConsent)
            .ExecuteAsync();

        _accountIdentifier = authenticationResult.Account.HomeAccountId.Identifier;

        return authenticationResult;
    }

    public async Task SignOut()
    {
        await _configureCacheTask;

        var account = await _app.GetAccountAsync(_accountIdentifier);

        // No cached account for this identifier means there is nothing to remove.
        if (account == null)
        {
            return;
        }

        await _app.RemoveAsync(account);
    }

    public async Task SignOutAll()
    {
        await _configureCacheTask;

        var accounts = await _app.GetAccountsAsync();
        foreach (var account in accounts)
        {
            await _app.RemoveAsync(account);
        }
    }

    public async Task<AuthenticationResult?> GetLastAuthentication()
    {
        await _configureCacheTask;

        var account = await _app.GetAccountAsync(_accountIdentifier);

        if (account == null)
        {
            // No cached account: callers treat null as a failed or unavailable authentication.
            return null;
        }

        // Exceptions from silent acquisition, such as when user interaction is required, propagate
        // to the caller.
        var authenticationResult = await _app
            .AcquireTokenSilent(_scopes, account)
            .ExecuteAsync();

        return authenticationResult;
    }

    private static async Task ConfigureCache(IPublicClientApplication app, string cacheDirectory, string cacheFileName)
    {
        var storageProperties = new StorageCreationPropertiesBuilder(cacheFileName, cacheDirectory)
            .Build();

        var msalCacheHelper = await MsalCacheHelper.CreateAsync(storageProperties);
        msalCacheHelper.RegisterCache(app.UserTokenCache);
    }
}
