/*
 * Declares the callback the suite telemetry provider awaits when a launch finds the telemetry
 * server offline.
 */
using System.Threading.Tasks;

namespace SelraTix.Suite.Telemetry
{
    public interface ITelemetryOfflineNotificationProvider
    {
        Task ProvideAsync();
    }
}
