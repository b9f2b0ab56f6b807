/*
 * Base telemetry event wrapping an Application Insights EventTelemetry. Subclasses add named
 * properties that live in its Properties bag, and providers send the wrapped object.
 */
using Microsoft.ApplicationInsights.DataContracts;

namespace SelraTix.AppInsights
{
    public class TelemetryEvent
    {
        /// <summary>
        /// Created once per event; all property accessors and the EventTelemetry getter share this
        /// instance.
        /// </summary>
        private readonly EventTelemetry _eventTelemetry = new EventTelemetry();
        
        #region Standard Properties
        
        public string Name
        {
            get => _eventTelemetry.Name;
            set => _eventTelemetry.Name = value;
        }

        public string App
        {
            get => _eventTelemetry.Properties["App"];
            set => _eventTelemetry.Properties["App"] = value;
        }
        
        public string Version
        {
            get => _eventTelemetry.Properties["Version"];
            set => _eventTelemetry.Properties["Version"] = value;
        }
        
        #endregion
        
        public EventTelemetry EventTelemetry => _eventTelemetry;
    }
}
