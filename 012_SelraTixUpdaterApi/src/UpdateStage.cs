namespace SelraTix.Updater.Api
{
    /// <summary>
    /// Stages in the order the updater reports them.
    /// </summary>
    public enum UpdateStage
    {
        Preparing,
        RequestingLatestVersionInfo,
        Downloading,
        Validating,
        ResolvingProcessConflicts,
        Installing,
        Restart,
        PromptAppsAfterInstall
    }
}
