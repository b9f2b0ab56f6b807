namespace SelraTix.Updater.Api
{
    /// <summary>
    /// Prepare lasts until the installer sends its first progress message; Install has a measured progress.
    /// </summary>
    public enum InstallPhase
    {
        Prepare,
        Install
    }
}
