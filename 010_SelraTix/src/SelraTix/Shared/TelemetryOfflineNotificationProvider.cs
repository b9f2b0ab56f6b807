/*
 * Blocks use of the application while it is offline and no paid license is present: ProvideAsync
 * keeps showing a message dialog until the LicenseManager returns a license that is not a trial.
 * Each round lets the user exit the process or run the activation callback.
 */
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Licensing;
using SelraTix.Presentation;
using SelraTix.Suite.Telemetry;
using System;
using System.Threading.Tasks;

namespace SelraTix.Shared
{
    internal class TelemetryOfflineNotificationProvider : ITelemetryOfflineNotificationProvider
    {
        private readonly LicenseManager _licenseManager;
        private readonly string _appName;
        private readonly Action _activateLicenseCallback;

        public TelemetryOfflineNotificationProvider(LicenseManager licenseManager, string appName, Action activateLicenseCallback)
        {
            _licenseManager = licenseManager;
            _appName = appName;
            _activateLicenseCallback = activateLicenseCallback;
        }

        public async Task ProvideAsync()
        {
            MetroDialogSettings dialogSettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = "Exit",
                NegativeButtonText = "Activate license",
                ColorScheme = MetroDialogColorScheme.Theme,
            };
            License license = _licenseManager.GetLicense();
            // The loop ends only for a non-trial license; for example, a trial user who activates
            // a Pro license in the callback gets through, while one who cancels activation sees
            // the dialog again.
            while (license == null || license?.Edition == LicenseEdition.Trial)
            {
                license = _licenseManager.GetLicense(); // Retry maybe user purchased license meanwhile in another appication instance
                // The two messages differ only in whether they say that the trial version cannot
                // be used offline.
                string message = license?.Edition == LicenseEdition.Trial ? 
                    $"{_appName} requires an active internet connection. Trial version cannot be used offline. To use {_appName} without an active internet connection, please purchase PRO version." : 
                    $"{_appName} requires an active internet connection. To use {_appName} without an active internet connection, please purchase PRO version.";
                MessageDialogResult result = await WindowManager.ShowMessageAsync(string.Empty, message, MessageDialogStyle.AffirmativeAndNegative, dialogSettings);
                if (result == MessageDialogResult.Affirmative)
                {
                    // The "Exit" button ends the whole process with exit code 0 rather than
                    // returning to the caller.
                    Environment.Exit(0);
                }
                else
                {
                    _activateLicenseCallback();
                    license = _licenseManager.GetLicense();
                }
            }
        }
    }
}
