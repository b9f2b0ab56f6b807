/*
 * Shows update notifications as WPF-UI content dialogs through the injected dialog service. The
 * new-version dialog offers download, remind-later and close buttons, and the button pressed is
 * mapped to a NewVersionAvailableNotificationResult. The two information dialogs have no title and
 * a single close button whose text the caller supplies. They finish when the dialog closes and
 * ignore its result. The caller supplies all the message text, so this class only lays out the
 * dialogs and reads the results.
 */
using SelraTix.Updates;
using System;
using System.Threading.Tasks;
using Wpf.Ui;
using Wpf.Ui.Controls;
using Wpf.Ui.Extensions;

namespace SelraTix.Toolbox.ViewModels
{
    internal class UpdatesNotificationManager : IUpdatesNotificationManager
    {
        private readonly IContentDialogService _contentDialogService;

        public UpdatesNotificationManager(IContentDialogService contentDialogService)
        {
            _contentDialogService = contentDialogService;
        }

        /// <summary>
        /// The caller supplies the labels for the two action buttons; only the close button's text
        /// is fixed here.
        /// </summary>
        public async Task<NewVersionAvailableNotificationResult> ShowNewVersionAvailableDialog(string message, string downloadOption, string remindOption)
        {
            SimpleContentDialogCreateOptions dialogOptions = new SimpleContentDialogCreateOptions
            {
                Title = "New version is available",
                Content = message,
                PrimaryButtonText = downloadOption,
                SecondaryButtonText = remindOption,
                CloseButtonText = "Close"
            };
            ContentDialogResult result = await _contentDialogService.ShowSimpleDialogAsync(dialogOptions);

            // Primary maps to Download and Secondary to RemindMeLater; any other result, including
            // the Close button or dismissal, counts as Closed.
            if (result == ContentDialogResult.Primary)
            {
                return NewVersionAvailableNotificationResult.Download;
            }
            else if (result == ContentDialogResult.Secondary)
            {
                return NewVersionAvailableNotificationResult.RemindMeLater;
            }
            else
            {
                return NewVersionAvailableNotificationResult.Closed;
            }
        }

        /// <summary>
        /// Awaiting the dialog keeps the caller waiting until the user acknowledges the message.
        /// </summary>
        public async Task ShowUnableToCheckForUpdatesDialog(string message, string confirmationOption)
        {
            SimpleContentDialogCreateOptions dialogOptions = new SimpleContentDialogCreateOptions
            {
                Title = string.Empty,
                Content = message,
                CloseButtonText = confirmationOption
            };

            await _contentDialogService.ShowSimpleDialogAsync(dialogOptions);
        }

        /// <summary>
        /// Same layout as the unable-to-check dialog; it differs only in the message the caller
        /// passes.
        /// </summary>
        public async Task ShowYouAreOnLatestVersionDialog(string message, string confirmationOption)
        {
            SimpleContentDialogCreateOptions dialogOptions = new SimpleContentDialogCreateOptions
            {
                Title = string.Empty,
                Content = message,
                CloseButtonText = confirmationOption
            };

            await _contentDialogService.ShowSimpleDialogAsync(dialogOptions);
        }
    }
}
