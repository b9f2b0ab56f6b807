/*
 * Blocks use of the app while offline unless a non-trial license is present. ProvideAsync keeps
 * showing a modal message until LicenseManager returns a license whose edition is not Trial. Each
 * round offers either to exit the process or to run the activation callback supplied by the
 * caller, after which the license is read again.
 */
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Licensing;
using SelraTix.Presentation;
using SelraTix.Suite.Telemetry;

namespace SelraTix.Shared;

/// <summary>
/// Notification Provider implementation for offline telemetry.
/// </summary>
internal class TelemetryOfflineNotificationProvider : ITelemetryOfflineNotificationProvider
{
    readonly LicenseManager _licenseManager;
    readonly string _appName;
    /// <summary>
    /// Invoked synchronously when the user chooses activation, and the license is re-read right
    /// after it returns.
    /// </summary>
    readonly System.Action _activateLicenseCallback;

    /// <summary>
	/// Default constructor.
	/// </summary>
    public TelemetryOfflineNotificationProvider(LicenseManager licenseManager, string appName, System.Action activateLicenseCallback)
    {
        _licenseManager = licenseManager;
        _appName = appName;
        _activateLicenseCallback = activateLicenseCallback;
    }

    public async Task ProvideAsync()
    {
        var dialogSettings = new MetroDialogSettings
        {
            AffirmativeButtonText = "Exit",
            NegativeButtonText = "Activate license",
            ColorScheme = MetroDialogColorScheme.Theme
        };

        var license = _licenseManager.GetLicense();
        // The loop ends only when a license exists and is not Trial; a null or trial license
        // brings the dialog back after each activation attempt.
        while (license == null || license?.Edition == LicenseEdition.Trial)
        {
            license = _licenseManager.GetLicense();

            string message;
            // A trial license gets an extra sentence saying that the trial cannot be used offline,
            // while a missing license gets the general message.
            if (license?.Edition == LicenseEdition.Trial)
            {
                message = $"{_appName} requires an active internet connection. Trial version cannot be used offline. To use {_appName} without an active internet connection, please purchase PRO version.";
            }
            else
            {
                message = $"{_appName} requires an active internet connection. To use {_appName} without an active internet connection, please purchase PRO version.";
            }

            var result = await WindowManager.ShowMessageAsync(
                string.Empty,
                message,
                MessageDialogStyle.AffirmativeAndNegative,
                dialogSettings);

            if (result == MessageDialogResult.Affirmative)
            {
                // Choosing Exit ends the whole process with code 0 rather than leaving the loop.
                System.Environment.Exit(0);
            }
            else
            {
                 _activateLicenseCallback();
                license = _licenseManager.GetLicense();
            }
        }
    }
}
