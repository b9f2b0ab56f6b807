/*
 * Holds telemetry settings backed by AppSettingsConfig with the given config path, which defaults
 * to telemetry.config. The endpoint values are fixed in the constructor and are not read from the
 * file. Only PackageTelemetryEnabled goes through the base Get and Set.
 */
using SelraTix.Commons.Config;

namespace SelraTix.Suite.Telemetry
{
    public class TelemetrySettings : AppSettingsConfig
    {
        public const string TelemetrySettingsFileName = "telemetry.config";

        public string ConnectionString { get; }

        public string ControlUrl { get; }

        public string SubscriptionKey { get; }

        /// <summary>
        /// This value is nullable, and SendEvent treats null the same as false.
        /// </summary>
        public bool? PackageTelemetryEnabled { get => base.Get<bool?>(); set => base.Set(value); }

        public TelemetrySettings(string configPath = TelemetrySettingsFileName) : base(null, configPath)
        {
            this.ConnectionString = "InstrumentationKey=<instrumentation-key>;IngestionEndpoint=https://telemetry-gateway.example/appinsights/in/;LiveEndpoint=https://telemetry-gateway.example/appinsights/live/";
            this.ControlUrl = "https://telemetry-gateway.example/appinsights/enabled";
            this.SubscriptionKey = "<subscription-key>";
        }
    }
}
