/*
 * Lists the stages an update moves through, carried to the client's callback in
 * UpdateProgress.Stage. No member has an explicit number, so values follow declaration order from
 * 0 to 31. Inserting a member shifts the number of every member after it.
 */
namespace SelraTix.Updater.Api
{
    public enum UpdateStage
    {
        /// <summary>
        /// Preparing is 0, so an UpdateProgress whose Stage was never set reports Preparing.
        /// </summary>
        Preparing,
        RequestingLatestVersionInfo,
        Downloading,
        Validating,
        ResolvingProcessConflicts,
        Installing,
        Restart,
        PromptAppsAfterInstall,

        // Stages of the update session that the updater UI (028) follows.
        ResolveInstalledAppInfo,
        CheckLatestVersionInfo,
        IsNewerVersionAvailable,
        PreviewTncAndLatestVersionInfo,
        WaitingForUserConfirmationForUpdate,
        ConfirmUpdatePromptsThenUpdate,
        DownloadInstaller,
        CheckArtifactIntegrity,
        AcquiringInstallationLock,
        DetectInstallationConflicts,
        WaitingForProcessesClose,
        ConfirmUpdatePromptsThenWaitingForProcessesClose,
        RepairPrerequisites,
        RepairPrerequisitesThenWaitingForProcessesClose,
        ConfirmatoryUpdatePromptsConfirmed,
        ConfirmatoryUpdatePromptsTimedOut,
        ConfirmatoryUpdatePromptsCancelled,
        Install,
        Committing,
        Rollback,
        RegisterNotifications,
        InstallationCompleted,
        Failed,
        Cancelled
    }
}
