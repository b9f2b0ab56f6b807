/*
 * Wraps an Application Insights event so callers can set its name and its App and Version custom
 * properties directly; the provider tracks the wrapped object.
 */
using Microsoft.ApplicationInsights.DataContracts;

namespace SelraTix.Telemetry
{
  public class TelemetryEvent
  {
    public string Name
    {
      get { return _eventTelemetry.Name; }
      set { _eventTelemetry.Name = value; }
    }

    public string App
    {
      get { return _eventTelemetry.Properties["App"]; }
      set { _eventTelemetry.Properties["App"] = value; }
    }

    public string Version
    {
      get { return _eventTelemetry.Properties["Version"]; }
      set { _eventTelemetry.Properties["Version"] = value; }
    }

    public EventTelemetry EventTelemetry => _eventTelemetry;

    private readonly EventTelemetry _eventTelemetry = new EventTelemetry();
  }
}
