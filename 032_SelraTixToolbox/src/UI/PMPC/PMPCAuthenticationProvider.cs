/*
 * Provides tenant sign-in by taking over the app catalog broker SDK's token provider. The
 * constructor reads the provider's client ID and scopes from its private fields. It then builds a
 * new MSAL public client with embedded-browser support and writes that client back into the
 * provider. Finally it wraps the client in an MsalAuthenticationProvider, to which all sign-in and
 * sign-out methods delegate.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using MicrosoftIdentity = Microsoft.Identity.Client.Desktop;
using Microsoft.Identity.Client;
using pmpc.appcatbroker.sdk.Services;
using SelraTix.Toolbox.Config;
using SelraTix.Toolbox.UI.Tenants;

namespace SelraTix.Toolbox.UI.PMPC;

internal class PMPCAuthenticationProvider : ITenantAuthenticationProvider
{
    private readonly MsalAuthenticationProvider _authenticationProvider;
    private readonly string _applicationId;
    private readonly string[] _graphApiScopes;
    private readonly string[] _pmpcApiScopes;

    [RequiresUnreferencedCode("Uses reflection to access non-public fields of AadTokenProvider.")]
    public PMPCAuthenticationProvider(string accountIdentifier)
    {
        // GetType with throwOnError makes construction fail immediately if the SDK no longer has
        // this type. The object taken from the default container is the one read and then patched
        // below.
        Type tokenProviderType = Assembly.GetAssembly(typeof(IAppCatBroker)).GetType("pmpc.appcatbroker.sdk.Providers.AadTokenProvider", throwOnError: true);
        object tokenProvider = Ioc.Default.GetService(tokenProviderType);
        // The existing client is used only to learn its client ID, and it is replaced further
        // down.
        IPublicClientApplication publicClientApp = (IPublicClientApplication)tokenProviderType.GetField("_publicClientApp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tokenProvider);
        _applicationId = publicClientApp.AppConfig.ClientId;
        _graphApiScopes = new string[1] { "Organization.Read.All" };
        // The scopes are copied from the provider so that the wrapper requests the same API
        // permissions the SDK uses.
        _pmpcApiScopes = (string[])tokenProviderType.GetField("_scopes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tokenProvider);

        publicClientApp = MicrosoftIdentity.DesktopExtensions.WithWindowsEmbeddedBrowserSupport(PublicClientApplicationBuilder.Create(_applicationId).WithTenantId("organizations").WithRedirectUri("https://login.microsoftonline.com/common/oauth2/nativeclient")).Build();

        // After this swap, the SDK's own token requests go through the same client object that
        // this provider signs in with.
        tokenProviderType.GetField("_publicClientApp", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tokenProvider, publicClientApp);
        // Tokens for the given account are cached under the app data directory under their own
        // cache name.
        _authenticationProvider = new MsalAuthenticationProvider(publicClientApp, accountIdentifier, _graphApiScopes, _pmpcApiScopes, MptAppSettings.AppDataDir, "msal-cache-pmpc");
    }

    public string ApplicationId => _applicationId;

    public string[] GraphApiScopes => _graphApiScopes;

    public string[] PmpcApiScopes => _pmpcApiScopes;

    public Task<AuthenticationResult> GetLastAuthentication()
    {
        return _authenticationProvider.GetLastAuthentication();
    }

    public Task<AuthenticationResult> SignIn()
    {
        return _authenticationProvider.SignIn();
    }

    public Task SignOut()
    {
        return _authenticationProvider.SignOut();
    }

    public Task SignOutAll()
    {
        return _authenticationProvider.SignOutAll();
    }
}
