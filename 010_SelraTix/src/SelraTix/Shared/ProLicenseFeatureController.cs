/*
 * Gates features behind the Professional edition: EvaluateAndRun runs the given action only when
 * the LicenseManager reports a Pro license, and otherwise shows an upgrade prompt. The prompt is a
 * MahApps message dialog whose three possible results each map to an optional callback.
 */
using CommunityToolkit.Mvvm.Input;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Presentation;
using SelraTix.Tpw.Explorer;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace SelraTix.Shared
{
    public static class ProLicenseFeatureController
    {
        /// <summary>
        /// Both flags are read from the LicenseManager on each access, so they track license
        /// changes.
        /// </summary>
        public static bool IsProLicense => DependencyManager.Find<LicenseManager>().IsProLicense;

        public static bool IsTrialLicense => DependencyManager.Find<LicenseManager>().IsTrialLicense;

        public static async Task EvaluateAndRun(Action action)
        {
            if (!IsProLicense)
            {
                await ShowProRequiredWindow();
            }
            else
            {
                action();
            }
        }

        public static async Task EvaluateAndRun(Func<Task> action)
        {
            if (!IsProLicense)
            {
                await ShowProRequiredWindow();
            }
            else
            {
                await action();
            }
        }

        public static async Task ShowProRequiredWindow()
        {
            // The button texts are swapped: the affirmative button reads "No" and does nothing,
            // while the negative button reads "Yes" and opens the pricing page in a browser
            // through ExplorerWrapper.
            await ShowProRequiredWindow(new MetroDialogSettings()
            {
                AffirmativeButtonText = "No",
                NegativeButtonText = "Yes",
                ColorScheme = MetroDialogColorScheme.Theme,
            }, MessageDialogStyle.AffirmativeAndNegative, null, null, () => {
                ExplorerWrapper.OpenWebExplorer("https://www.product-site.example/pricing");
            });

        }

        public static async Task ShowProRequiredWindow(MetroDialogSettings dialogSettings, MessageDialogStyle dialogStyle, Action affirmativeAction, Action firstAuxiliaryAction, Action negativeAction)
        {
            // Only a result that has a supplied action runs anything; any other result, or a null
            // action for the chosen one, closes the prompt with no effect.
            MessageDialogResult result = await WindowManager.ShowMessageAsync(string.Empty, $"This feature is available only in Professional edition. Would you like to upgrade to Professional edition or download trial?", dialogStyle, dialogSettings);
            if (result == MessageDialogResult.Affirmative)
            {
                affirmativeAction?.Invoke();
            }
            else if (result == MessageDialogResult.FirstAuxiliary)
            {
                firstAuxiliaryAction?.Invoke();
            }
            else if (result == MessageDialogResult.Negative)
            {
                negativeAction?.Invoke();
            }
        }
    }
}
