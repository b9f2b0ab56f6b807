/*
 * Sends telemetry events to Application Insights and reports whether telemetry is usable. Each
 * send or reachability check builds a fresh TelemetryConfiguration from the connection string,
 * with the subscription key appended to the ingestion endpoint. The status check runs two probes
 * in parallel: one asks a control URL whether telemetry is enabled, and one posts to the ingestion
 * endpoint. Their results are merged by severity.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace SelraTix.AppInsights
{
    public enum TelemetryServerStatus
    {
        ONLINE,
        OFFLINE,
        DISABLED
    }
    
    public class TelemetryProvider : ITelemetryProvider
    {
        private readonly string _connectionString;
        private readonly string _controlUrl; 
        private readonly string _subscriptionKey;

        public TelemetryProvider(string connectionString, string controlUrl, string subscriptionKey)
        {
            _connectionString = connectionString;
            _controlUrl = controlUrl;
            _subscriptionKey = subscriptionKey;
        }

        public async Task SendEvent(TelemetryEvent @event)
        {
            // The configuration is disposed when the method returns, which happens after the flush
            // has completed.
            using var telemetryConfiguration = CreateTelemetryConfiguration();
            var telemetryClient = new TelemetryClient(telemetryConfiguration);
            telemetryClient.TrackEvent(@event.EventTelemetry);
            // Awaiting the flush lets buffered telemetry go out before the configuration is
            // disposed.
            await telemetryClient.FlushAsync(CancellationToken.None).ConfigureAwait(false);
        }

        public async Task<TelemetryServerStatus> TestConnections()
        {
            var enabledTestTask = TestEnabled();
            var reachableTestTask = TestReachable();
            var results = await Task.WhenAll(enabledTestTask, reachableTestTask);

            // DISABLED outranks OFFLINE: results {OFFLINE, DISABLED} give DISABLED, {ONLINE,
            // OFFLINE} give OFFLINE, and only {ONLINE, ONLINE} gives ONLINE.
            if (results.Contains(TelemetryServerStatus.DISABLED)) return TelemetryServerStatus.DISABLED;
            if (results.Contains(TelemetryServerStatus.OFFLINE)) return TelemetryServerStatus.OFFLINE;

            return TelemetryServerStatus.ONLINE;
        }

        private async Task<TelemetryServerStatus> TestEnabled()
        {
            using var client = new HttpClient();
            
            try
            {
                var response = await client.GetAsync($"{_controlUrl}?subscription-key={_subscriptionKey}")
                    .ConfigureAwait(false);
                var status = ResolveTelemetryServerStatus(response);
                // A successful response must carry a body of true or false. True keeps ONLINE and
                // false gives DISABLED, while unsuccessful responses keep their mapped status.
                return (status == TelemetryServerStatus.ONLINE)
                    ? (
                        bool.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false))
                            ? TelemetryServerStatus.ONLINE
                            : TelemetryServerStatus.DISABLED
                    )
                    : status;
            }
            catch
            {
                // Network failures and a body that bool.Parse rejects both end here as OFFLINE.
                return TelemetryServerStatus.OFFLINE;
            }
        }

        private async Task<TelemetryServerStatus> TestReachable()
        {
            using var client = new HttpClient();
            
            try
            {
                var telemetryConfiguration = CreateTelemetryConfiguration();
                // Posts with no content only to see how the endpoint answers; the key travels in
                // the endpoint's query string.
                var response = await client.PostAsync(telemetryConfiguration.TelemetryChannel.EndpointAddress, null)
                    .ConfigureAwait(false);

                return ResolveTelemetryServerStatus(response);
            }
            catch
            {
                return TelemetryServerStatus.OFFLINE;
            }
        }

        private TelemetryConfiguration CreateTelemetryConfiguration()
        {
            var telemetryConfiguration = new TelemetryConfiguration
            {
                ConnectionString = _connectionString
            };
            // The key is appended as a query string to whatever endpoint the connection string
            // resolved to.
            telemetryConfiguration.TelemetryChannel.EndpointAddress =
                $"{telemetryConfiguration.TelemetryChannel.EndpointAddress}?subscription-key={_subscriptionKey}";
            
            return telemetryConfiguration;
        }

        private TelemetryServerStatus ResolveTelemetryServerStatus(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode) return TelemetryServerStatus.ONLINE;

            // Only 5xx codes other than 500 mean OFFLINE, for example 503. A 500, 4xx codes such
            // as 401, and any other non-success code mean DISABLED.
            return ((int)response.StatusCode).ToString().StartsWith("5") && response.StatusCode != HttpStatusCode.InternalServerError
                ? TelemetryServerStatus.OFFLINE
                : TelemetryServerStatus.DISABLED;
        }
    }
}
