namespace SelraTix.Suite.Telemetry
{
    /// <summary>
    /// Marks an event about a package; the provider sends it only when package telemetry is
    /// enabled in settings.
    /// </summary>
    public interface IPackageTelemetryEvent
    {
    }
}
