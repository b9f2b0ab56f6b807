/*
 * Declares how a manager of an MSAL public client application is opened with client, tenant,
 * scopes, token cache location and parent window, closed, and used to sign in or out.
 */
using Microsoft.Identity.Client;
using System;
using System.Threading.Tasks;

namespace SelraTix.Toolbox.Identity
{
    internal interface IPublicClientApplicationManager
    {
        bool IsOpen { get; }
        Task Open(string clientId, string tenantId, string[] scopes, string cacheFileName, string cacheDirectory, Func<object> parentActivityOrWindowFunc);
        void Close();
        Task<AuthenticationResult> SignIn();
        Task SignOut();
        Task<AuthenticationResult> GetLastAuthentication();
    }
}
