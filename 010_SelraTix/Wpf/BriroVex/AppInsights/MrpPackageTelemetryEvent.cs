using SelraTix.Suite.Telemetry;

namespace BriroVex.AppInsights
{
    /// <summary>
    /// The package event the repackager sends after a build, with the kind of package it wrote.
    /// </summary>
    public class MrpPackageTelemetryEvent : PackageTelemetryEvent
    {
        public string OutputType
        {
            get => EventTelemetry.Properties["OutputType"];
            set => EventTelemetry.Properties["OutputType"] = value;
        }
    }
}
