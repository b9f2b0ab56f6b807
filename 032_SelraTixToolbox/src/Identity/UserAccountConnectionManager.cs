/*
 * Wraps an MSAL public client application that signs in through the Windows broker and keeps its
 * token cache in a file. Open must run first: it stores the account identifier and scopes, builds
 * the app and registers the file cache, and IsOpen reports whether an app exists. SignIn, SignOut
 * and GetLastAuthentication share those three fields, and SignIn replaces the stored identifier so
 * that later calls act on the account that just signed in.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Broker;
using Microsoft.Identity.Client.Extensions.Msal;

namespace SelraTix.Toolbox.Identity;

/// <summary>
/// Implementation of IUserAccountConnectionManager that uses Microsoft.Identity.Client (MSAL).
/// </summary>
internal class UserAccountConnectionManager : IUserAccountConnectionManager
{
    // Last authentication info
    private IPublicClientApplication _app;
    /// <summary>
    /// Scopes from Open, requested by both the interactive and the silent token calls.
    /// </summary>
    private string[] _scopes;
    /// <summary>
    /// Home account identifier used to look up the cached account; it is seeded by Open and
    /// overwritten by each successful SignIn.
    /// </summary>
    private string _accountIdentifier;

    public bool IsOpen => _app != null;

    public async Task Open(string accountIdentifier,
                           string clientId,
                           string tenantId,
                           string[] scopes,
                           string cacheFileName,
                           string cacheDirectory,
                           Func<object> parentActivityOrWindowFunc)
    {
        _accountIdentifier = accountIdentifier;
        _scopes = scopes;

        var options = new BrokerOptions(BrokerOptions.OperatingSystems.Windows)
        {
            Title = "SelraTix Toolbox Intune"
        };

        _app = PublicClientApplicationBuilder.Create(clientId)
                                             .WithDefaultRedirectUri()
                                             .WithTenantId(tenantId)
                                             .WithBroker(options)
                                             .WithParentActivityOrWindow(parentActivityOrWindowFunc)
                                             .Build();

        var cacheFileProperties = new StorageCreationPropertiesBuilder(cacheFileName, cacheDirectory)
                                    .Build();

        // The file cache is registered right after Build, so GetLastAuthentication can find an
        // account whose tokens were written to disk earlier.
        var msalCacheHelper = await MsalCacheHelper.CreateAsync(cacheFileProperties);
        msalCacheHelper.RegisterCache(_app.UserTokenCache);
    }

    public void Close()
    {
        // Only drops the app reference; the cache file and its tokens are left as they are.
        _app = null;
    }

    public async Task<AuthenticationResult> SignIn()
    {
        if (_app == null)
        {
            throw new InvalidOperationException("Open(..) must be called first to establish successful connection to auth provider.");
        }

        var result = await _app.AcquireTokenInteractive(_scopes).ExecuteAsync();
        _accountIdentifier = result.Account.HomeAccountId.Identifier; // Update our account identifier for signout.
        return result;
    }

    public async Task SignOut()
    {
        if (_app == null)
        {
            return;
        }

        // With no app, or no cached account for the stored identifier, there is nothing to remove,
        // so the method returns quietly.
        var account = await _app.GetAccountAsync(_accountIdentifier);
        if (account == null)
        {
            return;
        }

        await _app.RemoveAsync(account);
    }

    public async Task<AuthenticationResult> GetLastAuthentication()
    {
        if (_app == null)
        {
            return null;
        }

        var account = await _app.GetAccountAsync(_accountIdentifier);
        if (account == null)
        {
            return null;
        }
        
        return await _app.AcquireTokenSilent(_scopes, account).ExecuteAsync();
    }
}
