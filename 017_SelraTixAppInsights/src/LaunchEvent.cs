/*
 * Launch telemetry event that carries license details as Properties entries, some of whose keys
 * contain spaces, such as "License Email".
 */
namespace SelraTix.AppInsights
{
    public class LaunchEvent : TelemetryEvent
    {
        /// <summary>
        /// Fills every license field with default values so each getter finds its key; callers can
        /// overwrite them afterwards.
        /// </summary>
        public LaunchEvent()
        {
            Name = "Launch";

            Company = "Community";
            LicenseEmail = "Community";
            LicenseEdition = "Community";
            LicenseType = "Perpetual";
        }

        #region Custom Properties
        public string Company
        {
            get => EventTelemetry.Properties["Company"];
            set => EventTelemetry.Properties["Company"] = value;
        }
        public string LicenseEmail
        {
            // The stored key differs from the property name, so anything reading the recorded data
            // must use the spaced form.
            get => EventTelemetry.Properties["License Email"];
            set => EventTelemetry.Properties["License Email"] = value;
        }
        public string LicenseEdition
        {
            get => EventTelemetry.Properties["License Edition"];
            set => EventTelemetry.Properties["License Edition"] = value;
        }
        public string LicenseType
        {
            get => EventTelemetry.Properties["License Type"];
            set => EventTelemetry.Properties["License Type"] = value;
        }
        #endregion
    }
}
