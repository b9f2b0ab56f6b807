namespace SelraTix.AppDeployToolkit;

/// <summary>
/// Welcome dialog that asks users to close running apps and may allow deferral.
/// </summary>
public interface IShowInstallWelcomeCommand
{
    bool ShowInstallationWelcome { get; set; }

    bool AllowDefer { get; set; }

    bool AllowDeferCloseApps { get; set; }

    int CountdownTime { get; set; }

    /// <summary>
    /// Indicates whether automatic downgrade from many times
    /// deferral with DeferTimes to countdown should be neglected.
    /// Reason: There are times during app upgrade where the prozess to be closed is not
    /// to be closed immediately and it's far more annoying to
    /// have a countdown popping up to abort installation.
    /// </summary>
    bool IsForceCountdownTime { get; set; }

    /// <summary>
    /// Number of times the user may defer the installation.
    /// </summary>
    int DeferTimes { get; set; }

    bool MinimizeWindows { get; set; }

    bool BlockExecution { get; set; }

    /// <summary>
    /// Processes to close, kept as a single string.
    /// </summary>
    string? ProcessesToClose { get; set; }
}
