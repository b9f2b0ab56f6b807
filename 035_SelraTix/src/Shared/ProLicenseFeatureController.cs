/*
 * Gates features behind the Professional license. The two EvaluateAndRun overloads run the given
 * synchronous or asynchronous action only when the LicenseManager found through DependencyManager
 * reports a Pro license, and otherwise show an upgrade prompt instead. The prompt can be shown
 * with default settings, or with caller-chosen buttons and one action per dialog result.
 */
using System;
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Presentation;
using SelraTix.Tpw.Explorer;

namespace SelraTix.Shared;

public static class ProLicenseFeatureController
{
    /// <summary>
    /// Evaluated on every access rather than cached in this class.
    /// </summary>
    public static bool IsProLicense => DependencyManager.Find<LicenseManager>().IsProLicense;

    public static bool IsTrialLicense => DependencyManager.Find<LicenseManager>().IsTrialLicense;

    public static async Task EvaluateAndRun(Action action)
    {
        if (!IsProLicense)
        {
            await ShowProRequiredWindow();
            return;
        }

        action.Invoke();
    }

    public static async Task EvaluateAndRun(Func<Task> action)
    {
        if (!IsProLicense)
        {
            await ShowProRequiredWindow();
            return;
        }

        // The async action is awaited, so the returned task completes only after the action
        // finishes, and the action's exceptions reach the caller.
        await action.Invoke();
    }

    /// <summary>
    /// Default prompt: the affirmative button reads "No" and does nothing, while the negative
    /// button reads "Yes" and opens a web page through ExplorerWrapper.
    /// </summary>
    public static async Task ShowProRequiredWindow()
    {
        // define metro dialog settings
        var dialogSettings = new MetroDialogSettings
        {
            AffirmativeButtonText = "No",
            NegativeButtonText = "Yes",
            ColorScheme = MetroDialogColorScheme.Theme
        };

        // show dialog
        await ShowProRequiredWindow(
            dialogSettings,
            MessageDialogStyle.AffirmativeAndNegative,
            null,
            null,
            new Action(() => ExplorerWrapper.OpenWebExplorer("https://www.installerstudio.example/pricing"))
        );
    }

    public static async Task ShowProRequiredWindow(MetroDialogSettings dialogSettings,
        MessageDialogStyle dialogStyle, Action? affirmativeAction, Action? firstAuxiliaryAction, Action? negativeAction)
    {
        var result = await WindowManager.ShowMessageAsync(
            string.Empty,
            "This feature is available only in Professional edition. Would you like to upgrade to Professional edition or download trial?",
            dialogStyle,
            dialogSettings
        );

        // Each result runs its matching action if one was given; any other result, or a null
        // action, does nothing.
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
