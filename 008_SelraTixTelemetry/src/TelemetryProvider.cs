/*
 * Sends Application Insights events and checks the health of the telemetry service. The
 * constructor builds a configuration whose channel endpoint carries the subscription key, and a
 * client bound to that configuration. SendEvent tracks one event and flushes it. TestConnections
 * runs a check against the control URL and a POST to the channel endpoint concurrently, then
 * merges the two statuses. Dispose releases the configuration.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SelraTix.Telemetry
{
  public class TelemetryProvider : ITelemetryProvider, IDisposable
  {
    private readonly string _controlUrl;
    private readonly string _subscriptionKey;
    private readonly TelemetryConfiguration _telemetryConfiguration;
    private readonly TelemetryClient _telemetryClient;
    private bool _disposed;

    public TelemetryProvider(string connectionString, string controlUrl, string subscriptionKey)
    {
      _controlUrl = controlUrl;
      _subscriptionKey = subscriptionKey;

      _telemetryConfiguration = new TelemetryConfiguration { ConnectionString = connectionString };
      // Appends the subscription key as a query parameter to the default endpoint, so every batch
      // the channel sends carries it; TestReachable later posts to this same modified address.
      _telemetryConfiguration.TelemetryChannel.EndpointAddress = _telemetryConfiguration.TelemetryChannel.EndpointAddress + "?subscription-key=" + _subscriptionKey;

      _telemetryClient = new TelemetryClient(_telemetryConfiguration);
    }

    public async Task SendEvent(TelemetryEvent @event)
    {
      _telemetryClient.TrackEvent(@event.EventTelemetry);
      // Flushes after every event, so the event is sent now instead of waiting for the channel's
      // batching, and the returned task finishes only after the flush.
      await _telemetryClient.FlushAsync(CancellationToken.None).ConfigureAwait(false);
    }

    public async Task<TelemetryServerStatus> TestConnections()
    {
      var testEnabled = TestEnabled();
      var testReachable = TestReachable();
      // Both checks start before either is awaited, so the two requests overlap; their results
      // arrive as a two-element array.
      var testResults = await Task.WhenAll(testEnabled, testReachable).ConfigureAwait(false);

      // DISABLED wins over OFFLINE, and OFFLINE wins over ONLINE; for example, results of ONLINE
      // and OFFLINE give OFFLINE, and results of OFFLINE and DISABLED give DISABLED.
      if (testResults.Contains(TelemetryServerStatus.DISABLED))
      {
        return TelemetryServerStatus.DISABLED;
      }
      else if (testResults.Contains(TelemetryServerStatus.OFFLINE))
      {
        return TelemetryServerStatus.OFFLINE;
      }

      return TelemetryServerStatus.ONLINE;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (_disposed)
      {
        return;
      }

      if (disposing)
      {
        _telemetryConfiguration.Dispose();
      }

      _disposed = true;
    }

    private async Task<TelemetryServerStatus> TestEnabled()
    {
      using var client = new HttpClient();
      try
      {
        var response = await client.GetAsync(_controlUrl + "?subscription-key=" + _subscriptionKey).ConfigureAwait(false);
        var status = ResolveTelemetryServerStatus(response);
        if (status != TelemetryServerStatus.ONLINE)
        {
          return status;
        }

        // The control endpoint must answer with a boolean body such as "true" or "false"; any
        // other text makes bool.Parse throw, and the catch below then reports OFFLINE.
        return bool.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false)) ? TelemetryServerStatus.ONLINE : TelemetryServerStatus.DISABLED;
      }
      catch
      {
        return TelemetryServerStatus.OFFLINE;
      }
    }

    private async Task<TelemetryServerStatus> TestReachable()
    {
      using var client = new HttpClient();
      try
      {
        // Sends an empty POST only to learn the HTTP status of the ingestion endpoint; the
        // response body is ignored.
        using var response = await client.PostAsync(_telemetryConfiguration.TelemetryChannel.EndpointAddress, null).ConfigureAwait(false);
        return ResolveTelemetryServerStatus(response);
      }
      catch
      {
        return TelemetryServerStatus.OFFLINE;
      }
    }

    private TelemetryServerStatus ResolveTelemetryServerStatus(HttpResponseMessage response)
    {
      if (response.IsSuccessStatusCode)
      {
        return TelemetryServerStatus.ONLINE;
      }
      else if (((int)response.StatusCode).ToString().StartsWith("5") && response.StatusCode != HttpStatusCode.InternalServerError)
      {
        return TelemetryServerStatus.OFFLINE;
      }

      return TelemetryServerStatus.DISABLED;
    }
  }
}
