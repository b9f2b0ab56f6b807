/*
 * Abstracts the three update dialogs, so UpdatesService can offer a download, report a failed
 * check or confirm the app is current without knowing how the user sees them.
 */
using System.Threading.Tasks;

namespace SelraTix.Updates
{
    public interface IUpdatesNotificationManager
    {
        Task<NewVersionAvailableNotificationResult> ShowNewVersionAvailableDialog(string message,
                                                                                   string downloadOption,
                                                                                   string remindOption);

        Task ShowUnableToCheckForUpdatesDialog(string message, string confirmationOption);

        Task ShowYouAreOnLatestVersionDialog(string message, string confirmationOption);
    }
}
