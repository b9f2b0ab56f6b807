/*
 * Exception type for Entra ID authentication errors, with optional inner exception.
 */
namespace SelraTix.Toolbox.UI.Tenants;

internal class EntraIdAuthenticationException : Exception
{
    internal EntraIdAuthenticationException(string message) : base(message)
    {
    }

    internal EntraIdAuthenticationException(string message, Exception e) : base(message, e)
    {
    }
}
