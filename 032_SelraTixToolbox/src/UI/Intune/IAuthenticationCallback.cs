/*
 * Notified with a Kiota access token provider after authentication succeeds.
 */
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions.Authentication;

namespace SelraTix.Toolbox.UI.Intune;

internal interface IAuthenticationCallback
{
    Task OnSuccessfulAuthentication(IAccessTokenProvider accessTokenProvider);
}
