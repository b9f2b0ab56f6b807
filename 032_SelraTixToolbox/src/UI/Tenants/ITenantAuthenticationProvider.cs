using Microsoft.Identity.Client;

namespace SelraTix.Toolbox.UI.Tenants;

/// <summary>
/// Signs a tenant's account in and out. GetLastAuthentication renews the saved account's token
/// without a prompt and gives null when no account is saved.
/// </summary>
internal interface ITenantAuthenticationProvider
{
    Task<AuthenticationResult?> SignIn();

    Task SignOut();

    Task SignOutAll();

    Task<AuthenticationResult?> GetLastAuthentication();
}
