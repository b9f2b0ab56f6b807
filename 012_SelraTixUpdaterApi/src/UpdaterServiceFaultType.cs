namespace SelraTix.Updater.Api
{
    /// <summary>
    /// Explicit values start at 1 and are matched by name when parsed from the log, so renaming a
    /// member changes parsing.
    /// </summary>
    public enum UpdaterServiceFaultType
    {
        GenericError = 1,
        ConnectionError = 2,
        AlreadyUpToDate = 3,
        InvalidDirectory = 4,
        CommunicationWithSchedulerFailed = 5,
        CommunicationWithUpdaterFailed = 6,
        LatestVersionInfoCheckFailed = 7,
        InvalidLatestVersionInfo = 8,
        ProcessConflictDetected = 9,
        InstallerConflictDetected = 10,
        InstallerDownloadFailed = 11,
        ExecutableIntegrityCheckFailed = 12,
        InstallerIntegrityCheckFailed = 13,
        InstallationFailed = 14,
        UserCancelled= 15,

        // The names the updater UI (028) and service (026) use; each is the same fault as the older name it
        // equals, so a log line with either name parses to the same value.
        LatestVersionAlreadyInstalled = AlreadyUpToDate,
        WorkingDirectorySetupFailed = InvalidDirectory,
        CreateDirectoryFailed = InvalidDirectory,
        LatestVersionCheckFailed = LatestVersionInfoCheckFailed,
        LatestVersionInfoInvalid = InvalidLatestVersionInfo,
        DownloadFailed = InstallerDownloadFailed,
        ExecutableHashMismatch = ExecutableIntegrityCheckFailed,
        InstallerHashMismatch = InstallerIntegrityCheckFailed,
        InstallationInAlreadyInProgress = InstallerConflictDetected,
        FilesInUse = ProcessConflictDetected,
        Cancelled = UserCancelled,
        UnknownError = GenericError,

        // Updater exit codes the scheduler acts on: Restarting stops it, Timeout retries later.
        Restarting = 16,
        Timeout = 17
    }
}
