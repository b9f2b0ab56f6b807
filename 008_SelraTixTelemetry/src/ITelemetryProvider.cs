/*
 * Contract for sending telemetry events and checking the service, plus the three statuses a check
 * can report.
 */
using System.Threading.Tasks;

namespace SelraTix.Telemetry
{
  public interface ITelemetryProvider
  {
    Task SendEvent(TelemetryEvent @event);
    Task<TelemetryServerStatus> TestConnections();
  }

  public enum TelemetryServerStatus
  {
    ONLINE,
    OFFLINE,
    DISABLED
  }
}
