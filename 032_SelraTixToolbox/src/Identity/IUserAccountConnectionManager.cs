using System;
using System.Threading.Tasks;
using Microsoft.Identity.Client;

namespace SelraTix.Toolbox.Identity;

/// <summary>
/// Manages the connection to Microsoft's authentication service and related.
/// </summary>
internal interface IUserAccountConnectionManager
{
    /// <summary>
    /// True between Open and Close.
    /// </summary>
    bool IsOpen { get; }

    /// <summary>
    /// Opens the connection to the Microsoft authentication service.
    /// </summary>
    Task Open(string accountIdentifier,
              string clientId,
              string tenantId,
              string[] scopes,
              string cacheFileName,
              string cacheDirectory,
              Func<object> parentActivityOrWindowFunc);

    /// <summary>
    /// Closes connection to the authentication service.
    /// </summary>
    void Close();

    /// <summary>
    /// Starts the interactive sign-in process.
    /// </summary>
    Task<AuthenticationResult> SignIn();

    /// <summary>
    /// Signs the user out of the authentication service.
    /// </summary>
    Task SignOut();

    /// <summary>
    /// Returns the last authentication result (if cache still valid).
    /// </summary>
    Task<AuthenticationResult> GetLastAuthentication();
}
