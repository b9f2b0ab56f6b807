/*
 * Contract for sending telemetry events and checking telemetry server status.
 */
using System.Threading.Tasks;

namespace SelraTix.AppInsights
{
    public interface ITelemetryProvider
    {
        Task SendEvent(TelemetryEvent @event);
        Task<TelemetryServerStatus> TestConnections();
    }
}
