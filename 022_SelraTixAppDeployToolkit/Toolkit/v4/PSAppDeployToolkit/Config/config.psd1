@{
    MSI = @{
        # Parameters of interactive MSI installations.
        InstallParams = 'REBOOT=ReallySuppress /QB-!'

        # Logging level of MSI installations.
        LoggingOptions = '/L*V'

        # Folder of the MSI log files.
        LogPath = '$envWinDir\Logs\Software'

        # Folder of the MSI log files when the user is not an administrator.
        LogPathNoAdminRights = '$envProgramData\Logs\Software'

        # Parameters of silent MSI installations.
        SilentParams = 'REBOOT=ReallySuppress /QN'

        # Parameters of MSI uninstallations.
        UninstallParams = 'REBOOT=ReallySuppress /QN'

        # Seconds to wait for the MSI installer to become available.
        MutexWaitTime = 600
    }

    Toolkit = @{
        # Folder of the cached installation sources.
        CachePath = '$envProgramData\SoftwareCache'

        # Company name used in the registry and folder paths.
        CompanyName = 'PSAppDeployToolkit'

        # Compress the log files into a zip file.
        CompressLogs = $false

        # Copy mode of files: 'Native' or 'Robocopy'.
        FileCopyMode = 'Native'

        # Append to an existing log file.
        LogAppend = $true

        # Write debug messages to the log.
        LogDebugMessage = $false

        # Number of log files to keep.
        LogMaxHistory = 10

        # Maximum size of a log file in MB.
        LogMaxSize = 10

        # Folder of the toolkit log files.
        LogPath = '$envWinDir\Logs\Software'

        # Folder of the toolkit log files when the user is not an administrator.
        LogPathNoAdminRights = '$envProgramData\Logs\Software'

        # Log style: 'CMTrace' or 'Legacy'.
        LogStyle = 'CMTrace'

        # Write log messages to the console.
        LogWriteToHost = $true

        # Registry path of the toolkit values.
        RegPath = 'HKLM:\SOFTWARE'

        # Registry path of the toolkit values when the user is not an administrator.
        RegPathNoAdminRights = 'HKCU:\SOFTWARE'

        # Folder of the temporary files.
        TempPath = '$envTemp'

        # Folder of the temporary files when the user is not an administrator.
        TempPathNoAdminRights = '$envTemp'
    }

    UI = @{
        # Show balloon notifications.
        BalloonNotifications = $true

        # Exit code when the user defers the installation.
        DeferExitCode = 60012

        # Seconds between the reappearances of a persistent prompt.
        DefaultPromptPersistInterval = 60

        # Exit code when a dialog times out.
        DefaultExitCode = 1618

        # Seconds until a dialog times out.
        DefaultTimeout = 3300

        # Evaluate the running processes while the welcome dialog is shown.
        DynamicProcessEvaluation = $true

        # Seconds between the evaluations of the running processes.
        DynamicProcessEvaluationInterval = 2

        # Language of the dialogs; $null follows the user's language.
        LanguageOverride = $null

        # Seconds to wait for the user to save their work.
        PromptToSaveTimeout = 120

        # Seconds between the reappearances of the restart prompt.
        RestartPromptPersistInterval = 600
    }
}
