/*
 * Defines the asynchronous setup contract for an IntuneApp, plus a shared static helper that turns
 * a configured developer or owner setting into the actual text.
 */
using System;
using System.Security.Authentication.ExtendedProtection;
using System.Threading.Tasks;

namespace SelraTix.Toolbox.UI.Intune
{
    interface IIntuneAppInitializer
    {
        Task InitAsync(IntuneApp app);

        /// <summary>
        /// Three keywords are substituted; anything else, including null, is returned unchanged,
        /// e.g. "PSADTPublisher" with publisher "X" yields "X".
        /// </summary>
        public static string ConvertDeveloperOrOwnerValue(string configValue, string publisher = null, string appScriptAuthor = null)
        {
            string returnDevValue = null;

            switch (configValue)
            {
                case "CurrentUserName":
                    // If UserName is not set, ExpandEnvironmentVariables leaves the literal
                    // "%UserName%" in place.
                    returnDevValue = Environment.ExpandEnvironmentVariables("%UserName%");
                    break;
                case "PSADTAuthor":
                    // Returns null when the optional argument was omitted.
                    returnDevValue = appScriptAuthor;
                    break;
                case "PSADTPublisher":
                    returnDevValue = publisher;
                    break;
                default:
                    returnDevValue = configValue;
                    break;
            }

            return returnDevValue;
        }
    }
}
