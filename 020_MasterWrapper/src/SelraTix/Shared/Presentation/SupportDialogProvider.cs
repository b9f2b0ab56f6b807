/*
 * Shows at most one expiry reminder per call, based on the days left until the license expiration
 * date. The tiers are under 91 days for subscriptions, under 31 days, the last day, expired under
 * 31 days and expired longer. Each tier sets persisted flags in UpdatesSettings so it is not
 * repeated, and a later expiration date resets those flags. When several tiers match, the last
 * one's text is shown, and confirming opens the URL from UpdatesService in the web browser.
 */
namespace SelraTix.Shared.Presentation;

using System;
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Presentation;
using SelraTix.Tpw.Explorer;
using SelraTix.Updates;

public class SupportDialogProvider
{
    public static async Task CheckForExpiringSupport()
    {
        var license = DependencyManager.Find<LicenseManager>().GetLicense();

        // A null license also returns here, because license?.ExpirationDate is then null.
        if (license?.Edition == LicenseEdition.HOME || license?.ExpirationDate == null)
        {
            return;
        }

        string expirationVersion = license.ExpiresInVersion;
        DateTime dt = DateTime.Now.Date;
        DateTime dl = DependencyManager.Find<LicenseManager>().GetLicense().ExpirationDate ?? DateTime.Now;
        DateTime? exp = DependencyManager.Find<UpdatesSettings>().LicenseExpirationDate;
        // dif counts from today's midnight, so an expiration at midnight 20 days ahead gives
        // TotalDays 20; negative values mean the license has already expired.
        TimeSpan dif = dl.Subtract(dt);
        // The first run only stores the current expiration date, and later runs compare against it
        // to detect a renewal.
        if (exp.IsEmpty())
        {
            DependencyManager.Find<UpdatesSettings>().LicenseExpirationDate = dl;
            DependencyManager.Find<UpdatesSettings>().Save();
        }
        else if (exp < dl && dif.TotalDays > -31)
        {
            // A stored date older than the license's date means the license was extended. Unless
            // it lapsed 31 or more days ago, every reminder flag is cleared so the reminders run
            // again for the new date.
            DependencyManager.Find<UpdatesSettings>().LicenseExpirationDate = dl;
            DependencyManager.Find<UpdatesSettings>().FirstSubscriptionNotification = false;
            DependencyManager.Find<UpdatesSettings>().FirstSupportNotification = false;
            DependencyManager.Find<UpdatesSettings>().SecondSupportNotification = false;
            DependencyManager.Find<UpdatesSettings>().ThirdSupportNotification = false;
            DependencyManager.Find<UpdatesSettings>().FourthSupportNotification = false;
            DependencyManager.Find<UpdatesSettings>().Save();
        }

        // Flags are copied into locals before any branch runs, so a flag set below does not stop a
        // later branch in the same call. With dif 1 and no flags, both the 30-day and 1-day
        // branches run, and the 1-day text replaces the other.
        bool firstSubscriptionNotification = DependencyManager.Find<UpdatesSettings>().FirstSubscriptionNotification ?? false;
        bool firstSupportNotification = DependencyManager.Find<UpdatesSettings>().FirstSupportNotification ?? false;
        bool secondSupportNotification = DependencyManager.Find<UpdatesSettings>().SecondSupportNotification ?? false;
        bool thirdSupportNotification = DependencyManager.Find<UpdatesSettings>().ThirdSupportNotification ?? false;
        bool fourthSupportNotification = DependencyManager.Find<UpdatesSettings>().FourthSupportNotification ?? false;
        string message = null;
        // This is a subscription-only early notice; for example, 60 days left shows this text with
        // 60.
        if (dif.TotalDays < 91 && license.Type is LicenseType.Subscription && !firstSubscriptionNotification)
        {
            message = "Please note that your license will expire in " + dif.TotalDays.ToInt().SafeToString() + " days. Would you like to extend your subscription?";
            DependencyManager.Find<UpdatesSettings>().FirstSubscriptionNotification = true;
            DependencyManager.Find<UpdatesSettings>().Save();
        }

        // This also matches already expired licenses whose flag is unset. Subscriptions get expiry
        // wording, while other licenses are told their support ends but the current version stays
        // usable.
        if (dif.TotalDays < 31 && !firstSupportNotification)
        {
            if (license.Type is LicenseType.Subscription)
            {
                message = "Please note that your license will expire in " + dif.TotalDays.ToInt().SafeToString() + " days. Would you like to extend your subscription?";
            }
            else
            {
                message = "Please note that support for your license will expire in " + dif.TotalDays.ToInt().SafeToString() + " days. You may continue to use your current version, but you will not be able to activate any newer version of the software with your existing license. Would you like to purchase extended support?";
            }

            DependencyManager.Find<UpdatesSettings>().FirstSupportNotification = true;
            DependencyManager.Find<UpdatesSettings>().Save();
        }

        // The last-day tier also marks the 30-day flag so it won't appear afterwards; the
        // reduced-price window is days left plus 30, e.g. 1 + 30 = 31.
        if (dif.TotalDays.ToInt() == 1 && !secondSupportNotification)
        {
            if (license.Type is LicenseType.Subscription)
            {
                message = "Please note that your license will expire in " + dif.TotalDays.ToInt().SafeToString() + " day. Would you like to extend your subscription?";
            }
            else
            {
                message = "Please note that support for your license will expire in " + dif.TotalDays.ToInt().SafeToString() + " day. You may continue to use your current version, but you will not be able to activate any newer version of the software with your existing license. We are able to offer you a reduced price if you renew within " + (dif.TotalDays.ToInt() + 30).SafeToString() + " days. Would you like to purchase extended support?";
            }

            DependencyManager.Find<UpdatesSettings>().FirstSupportNotification = true;
            DependencyManager.Find<UpdatesSettings>().SecondSupportNotification = true;
            DependencyManager.Find<UpdatesSettings>().Save();
        }

        // Covers licenses expired less than 31 days ago, with a reduced-price window of 30 plus
        // the negative day count, e.g. -5 gives 25. At exactly -31 neither this branch nor the
        // next matches.
        if (dif.TotalDays < 0 && dif.TotalDays > -31 && !thirdSupportNotification)
        {
            if (license.Type is LicenseType.Subscription)
            {
                message = "Please note that your license has expired. Pro features are disabled. Would you like to extend your subscription?";
            }
            else
            {
                message = "Please note that support for your license has expired. You may continue to use your current version, but you will not be able to activate any newer version of the software with your existing license. We are able to offer you a reduced price if you renew within " + (30 + dif.TotalDays.ToInt()).SafeToString() + " days. Would you like to purchase extended support?";
            }

            DependencyManager.Find<UpdatesSettings>().FirstSupportNotification = true;
            DependencyManager.Find<UpdatesSettings>().SecondSupportNotification = true;
            DependencyManager.Find<UpdatesSettings>().ThirdSupportNotification = true;
            DependencyManager.Find<UpdatesSettings>().Save();
        }

        // Sets all four support flags, so no support tier fires again until a renewal clears them.
        if (dif.TotalDays < -31 && !fourthSupportNotification)
        {
            if (license.Type is LicenseType.Subscription)
            {
                message = "Please note that your license has expired. Pro features are disabled. Would you like to extend your subscription?";
            }
            else
            {
                message = "Please note that support for your license has expired. You may continue to use your current version, but you will not be able to activate any newer version of the software with your existing license. Would you like to purchase extended support?";
            }

            DependencyManager.Find<UpdatesSettings>().FirstSupportNotification = true;
            DependencyManager.Find<UpdatesSettings>().SecondSupportNotification = true;
            DependencyManager.Find<UpdatesSettings>().ThirdSupportNotification = true;
            DependencyManager.Find<UpdatesSettings>().FourthSupportNotification = true;
            DependencyManager.Find<UpdatesSettings>().Save();
        }

        // Only one dialog opens, using whichever message the last matching branch set; the update
        // URL is fetched before it opens.
        if (message.IsNotEmpty())
        {
            string url = await DependencyManager.Find<UpdatesService>().GetUpdateUrl();
            MetroDialogSettings mySettings = new()
            { AffirmativeButtonText = "Yes", NegativeButtonText = "No", DefaultButtonFocus = MessageDialogResult.Affirmative, ColorScheme = MetroDialogColorScheme.Theme };

            MessageDialogResult result = await WindowManager.ShowMessageAsync(string.Empty, message, MessageDialogStyle.AffirmativeAndNegative, mySettings);
            if (result == MessageDialogResult.Affirmative)
            {
                ExplorerWrapper.OpenWebExplorer(url);
            }
        }
    }
}
