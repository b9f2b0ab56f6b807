/*
 * Blocks the caller while the license manager reports no usable license, asking the user each
 * round to activate a license or quit. The license is read again after every activation dialog, so
 * the loop ends only when a license with an edition other than Null comes back. Choosing anything
 * but activation ends the process.
 */
using SelraTix.Suite.Telemetry;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.UI.Settings;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Threading.Tasks;

namespace MasterWrapper.UI;

internal class TelemetryOfflineNotificationProvider : ITelemetryOfflineNotificationProvider
{
    private readonly SelraTix.Licensing.LicenseManager _licenseManager;
    private readonly IDialogManager _dialogManager;
    private readonly Func<ActivateLicenseDialogViewModel> _activateLicenseDialogViewModelFactory;

    public TelemetryOfflineNotificationProvider(SelraTix.Licensing.LicenseManager licenseManager, IDialogManager dialogManager, Func<ActivateLicenseDialogViewModel> activateLicenseDialogViewModelFactory)
    {
        _licenseManager = licenseManager;
        _dialogManager = dialogManager;
        _activateLicenseDialogViewModelFactory = activateLicenseDialogViewModelFactory;
    }

    public async Task ProvideAsync()
    {
        var license = _licenseManager.GetLicense();
        // A missing license and a Null edition both count as unlicensed.
        while (license == null || license.Edition == SelraTix.Licensing.LicenseEdition.Null)
        {
            var message = license?.Edition == SelraTix.Licensing.LicenseEdition.Trial
                ? "Master Wrapper requires an active internet connection. Trial version cannot be used offline. To use Master Wrapper without an active internet connection, please purchase PRO version."
                : "Master Wrapper requires an active internet connection. To use Master Wrapper without an active internet connection, please purchase PRO version.";

            // Only a Primary result opens activation; every other dialog result ends the process
            // with exit code 0.
            if (await _dialogManager.ShowDialogAsync(string.Empty, message, "Activate license", "Exit") == ContentDialogResult.Primary)
            {
                // The factory creates a new view model for each attempt.
                var viewModel = _activateLicenseDialogViewModelFactory.Invoke();
                await _dialogManager.ShowDialogAsync(viewModel);
            }
            else
            {
                global::System.Environment.Exit(0);
            }

            // The activation result is seen only through this re-read, not through the dialog's
            // return value.
            license = _licenseManager.GetLicense();
        }
    }
}
