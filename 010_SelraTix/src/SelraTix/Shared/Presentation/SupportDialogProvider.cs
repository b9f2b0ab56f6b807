/*
 * Shows at most one reminder dialog per call about an expiring or expired license or support
 * period, and offers to open a renewal page. The license's expiration date is compared with today
 * and with the date kept in SupportSettings. SupportSettings also holds one flag per reminder
 * stage. Stages are checked from earliest to latest, and each later match replaces the message.
 * Each matched stage saves its flags before any dialog appears, and GetUpdateUrl supplies the link
 * opened on a Yes answer.
 */
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Commons.Config;
using SelraTix.Logging;
using SelraTix.Presentation;
using SelraTix.Support;
using SelraTix.Tpw.Explorer;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace SelraTix.Shared.Presentation
{
    public class SupportDialogProvider
    {
        public static async Task CheckForExpiringSupport()
        {
            var license = DependencyManager.Find<Licensing.LicenseManager>().GetLicense();

            // Trial licenses and licenses without an expiration date get no reminder at all.
            if (license != null && license.Edition != Licensing.LicenseEdition.Trial && license != null && license.ExpirationDate != null && license != null)
            {
                var today = DateTime.Now.Date;
                var expirationDate = DependencyManager.Find<Licensing.LicenseManager>().GetLicense().ExpirationDate ?? DateTime.Now;

                var supportExpirationDate = DependencyManager.Find<SupportSettings>().LicenseExpirationDate;

                // Positive before expiry, negative after: an expiration 10 days ahead gives 10,
                // one 40 days past gives -40.
                var supportSpan = expirationDate.Subtract(today);

                // On the first run no date is stored yet, so the current one is recorded and the
                // flags are left as they are.
                if (supportExpirationDate == null)
                {
                    DependencyManager.Find<SupportSettings>().LicenseExpirationDate = expirationDate;

                    DependencyManager.Find<SupportSettings>().Save();
                }
                else
                {
                    // A later expiration than the stored one means a renewal. Unless the new date
                    // already lies 31 or more days in the past, it is stored and every stage flag
                    // is cleared, so the reminders start over.
                    if (supportExpirationDate < expirationDate && supportSpan.TotalDays > -31)
                    {
                        DependencyManager.Find<SupportSettings>().LicenseExpirationDate = expirationDate;

                        DependencyManager.Find<SupportSettings>().FirstSubscriptionNotification = false;

                        DependencyManager.Find<SupportSettings>().FirstSupportNotification = false;
                        DependencyManager.Find<SupportSettings>().SecondSupportNotification = false;
                        DependencyManager.Find<SupportSettings>().ThirdSupportNotification = false;
                        DependencyManager.Find<SupportSettings>().FourthSupportNotification = false;

                        DependencyManager.Find<SupportSettings>().Save();
                    }
                }

                // A flag that was never set reads as not yet shown.
                var firstSubscriptionNotification = DependencyManager.Find<SupportSettings>().FirstSubscriptionNotification ?? false;

                var firstSupportNotification = DependencyManager.Find<SupportSettings>().FirstSupportNotification ?? false;
                var secondSupportNotification = DependencyManager.Find<SupportSettings>().SecondSupportNotification ?? false;
                var thirdSupportNotification = DependencyManager.Find<SupportSettings>().ThirdSupportNotification ?? false;
                var forthSupportNotification = DependencyManager.Find<SupportSettings>().FourthSupportNotification ?? false;

                string message = null;
                string updateUrl = null;

                // Subscription licenses get an early reminder once fewer than 91 days remain; the
                // bound is only an upper one, so after expiry only the flag keeps it from
                // repeating.
                if (supportSpan.TotalDays < 91 && license.LicenseType == Licensing.LicenseType.Subscription && firstSubscriptionNotification == false)
                {
                    message = $"Please note that your license will expire in {supportSpan.TotalDays.ToInt().SafeToString()} days. Would you like to extend your subscription?";

                    DependencyManager.Find<SupportSettings>().FirstSubscriptionNotification = true;

                    DependencyManager.Find<SupportSettings>().Save();
                }

                // This stage also matches every later day. With 20 days left on a fresh
                // subscription, both this block and the 91-day one match in one call. Both flags
                // are saved, but only this message is shown.
                if (supportSpan.TotalDays < 31 && firstSupportNotification == false)
                {
                    if (license.LicenseType == Licensing.LicenseType.Subscription)
                    {
                        message = $"Please note that your license will expire in {supportSpan.TotalDays.ToInt().SafeToString()} days. Would you like to extend your subscription?";
                    }
                    else
                    {
                        message = $"Please note that support for your license will expire in {supportSpan.TotalDays.ToInt().SafeToString()} days. You may continue to use your current version, but you will not be able to activate any newer version of the software with your existing license. Would you like to purchase extended support?";
                    }

                    DependencyManager.Find<SupportSettings>().FirstSupportNotification = true;

                    DependencyManager.Find<SupportSettings>().Save();
                }


                // Fires only when the day count converts to exactly 1; the non-subscription text
                // offers a reduced price within 1 + 30 = 31 days.
                if (supportSpan.TotalDays.ToInt() == 1 && secondSupportNotification == false)
                {
                    if (license.LicenseType == Licensing.LicenseType.Subscription)
                    {
                        message = $"Please note that your license will expire in {supportSpan.TotalDays.ToInt().SafeToString()} day. Would you like to extend your subscription?";
                    }
                    else
                    {
                        message = $"Please note that support for your license will expire in {supportSpan.TotalDays.ToInt().SafeToString()} day. You may continue to use your current version, but you will not be able to activate any newer version of the software with your existing license. We are able to offer you a reduced price if you renew within {supportSpan.TotalDays.ToInt() + 30} days. Would you like to purchase extended support?";
                    }

                    DependencyManager.Find<SupportSettings>().FirstSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().SecondSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().Save();
                }

                // Covers expiry up to, but not including, 31 days past; the offered window shrinks
                // daily, so 10 days past gives 30 + (-10) = 20 days.
                if (supportSpan.TotalDays < 0 && supportSpan.TotalDays > -31 && thirdSupportNotification == false)
                {
                    if (license.LicenseType == Licensing.LicenseType.Subscription)
                    {
                        message = $"Please note that your license has expired. Pro features are disabled. Would you like to extend your subscription?";
                    }
                    else
                    {
                        message = $"Please note that support for your license has expired. You may continue to use your current version, but you will not be able to activate any newer version of the software with your existing license. We are able to offer you a reduced price if you renew within {30 + supportSpan.TotalDays.ToInt()} days. Would you like to purchase extended support?";
                    }

                    // Setting the earlier flags too leaves every stage up to this one marked as
                    // shown, whichever of them matched in this call.
                    DependencyManager.Find<SupportSettings>().FirstSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().SecondSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().ThirdSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().Save();
                }

                // Matches once the expiration lies more than 31 days past; afterwards every flag
                // is set, so no reminder shows until a renewal clears them.
                if (supportSpan.TotalDays < -31 && forthSupportNotification == false)
                {
                    if (license.LicenseType == Licensing.LicenseType.Subscription)
                    {
                        message = $"Please note that your license has expired. Pro features are disabled. Would you like to extend your subscription?";
                    }
                    else
                    {
                        message = $"Please note that support for your license has expired. You may continue to use your current version, but you will not be able to activate any newer version of the software with your existing license. Would you like to purchase extended support?";
                    }

                    DependencyManager.Find<SupportSettings>().FirstSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().SecondSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().ThirdSupportNotification = true;
                    DependencyManager.Find<SupportSettings>().FourthSupportNotification = true;

                    DependencyManager.Find<SupportSettings>().Save();
                }

                // The flags were saved already, so answering No or closing the app still counts
                // the reminder as shown.
                if (message.IsEmpty() == false)
                {
                    // Fetched only when a dialog is about to show; null if the service answers
                    // with an error status.
                    updateUrl = await GetUpdateUrl();

                    MetroDialogSettings dialogOptions = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "Yes",
                        NegativeButtonText = "No",
                        DefaultButtonFocus = MessageDialogResult.Affirmative,
                        ColorScheme = MetroDialogColorScheme.Theme
                    };

                    MessageDialogResult result = await WindowManager.ShowMessageAsync(string.Empty, message, MessageDialogStyle.AffirmativeAndNegative, dialogOptions);

                    if (result == MessageDialogResult.Affirmative)
                    {
                        ExplorerWrapper.OpenWebExplorer(updateUrl);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the update service's response body as the renewal URL, or null on a non-success
        /// status; network exceptions are not caught and surface from CheckForExpiringSupport.
        /// </summary>
        private static async Task<string> GetUpdateUrl()
        {
            using (var request = new HttpClient())
            {
                // ServicePointManager settings are process-wide, so enabling TLS 1.1 and 1.2 here
                // also applies to later connections elsewhere in the app.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                var response = await request.GetAsync("https://update-service.example/api/GetUpdateURL?code=YOUR_FUNCTION_KEY");

                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }

                return null;
            }
        }
    }
}
