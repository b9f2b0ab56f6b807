// Stand-in for MahApps.Metro's DialogManager (the package is not served here). The dialogs are not
// shown: ShowMessageAsync returns MessageDialogResult.Negative at once, as when the user declines or
// dismisses the dialog, and ShowProgressAsync returns an open controller for an invisible dialog.
using System;
using System.Threading.Tasks;

namespace MahApps.Metro.Controls.Dialogs
{
    public static class DialogManager
    {
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            return Task.FromResult(MessageDialogResult.Negative);
        }

        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message,
            bool isCancelable = false, MetroDialogSettings settings = null)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            return Task.FromResult(new ProgressDialogController(message));
        }
    }
}
