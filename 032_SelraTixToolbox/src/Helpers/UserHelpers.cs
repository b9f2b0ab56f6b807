using System.Security.Principal;

namespace SelraTix.Toolbox.Helpers
{
    /// <summary>
    /// Windows account look-ups by security identifier.
    /// </summary>
    internal static class UserHelpers
    {
        internal static string GetCurrentUserSid()
        {
            using var identity = WindowsIdentity.GetCurrent();
            return identity.User!.Value;
        }

        /// <summary>
        /// "DOMAIN\user" of the account; throws IdentityNotMappedException for an unknown SID.
        /// </summary>
        internal static string GetUserNameBySid(string sid)
        {
            return new SecurityIdentifier(sid).Translate(typeof(NTAccount)).Value;
        }
    }
}
