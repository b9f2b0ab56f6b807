/*
 * Wraps an inner ITelemetryProvider and filters events before forwarding them. Package events pass
 * only when package telemetry is enabled. Launch events first test the connection: a disabled
 * server drops the event, and an offline server triggers the optional notifier. All remaining
 * events, including offline launches, go to the inner provider. Disposal is passed on to the inner
 * provider only.
 */
using SelraTix.Suite.Telemetry;
using SelraTix.Telemetry;
using System;
using System.Threading.Tasks;

namespace SelraTix.Suite.Telemetry
{
    public class TelemetryProvider : ITelemetryProvider, IDisposable
    {
        private readonly TelemetrySettings _telemetrySettings;
        private readonly ITelemetryProvider _telemetryProvider;
        private readonly ITelemetryOfflineNotificationProvider _telemetryOfflineNotificationProvider;
        /// <summary>
        /// Makes a repeated Dispose call return without doing anything.
        /// </summary>
        private bool _disposed;

        public TelemetryProvider(
            TelemetrySettings telemetrySettings,
            ITelemetryProvider telemetryProvider)
            : this(telemetrySettings, telemetryProvider, null) { }

        public TelemetryProvider(
            TelemetrySettings telemetrySettings,
            ITelemetryProvider telemetryProvider,
            ITelemetryOfflineNotificationProvider telemetryOfflineNotificationProvider)
        {
            this._telemetryProvider = telemetryProvider;
            this._telemetrySettings = telemetrySettings;
            this._telemetryOfflineNotificationProvider = telemetryOfflineNotificationProvider;
        }

        public async Task SendEvent(TelemetryEvent @event)
        {
            if (@event is IPackageTelemetryEvent)
            {
                // A null setting fails this check just as false does, so package telemetry is sent
                // only when it is explicitly enabled.
                if (this._telemetrySettings.PackageTelemetryEnabled != true)
                {
                    return;
                }
            }

            if (@event is LaunchEvent)
            {
                var connectionStatus = await this.TestConnections();
                // A disabled or refusing server drops the launch event silently.
                if (connectionStatus == TelemetryServerStatus.DISABLED)
                {
                    return;
                }

                // After notifying, execution falls through, so the launch event is still forwarded
                // while the server is offline.
                if (connectionStatus == TelemetryServerStatus.OFFLINE && this._telemetryOfflineNotificationProvider != null)
                {
                    await this._telemetryOfflineNotificationProvider.ProvideAsync();
                }
            }

            // Events that are neither package nor launch events reach this point with no checks.
            await this._telemetryProvider.SendEvent(@event);
        }

        public Task<TelemetryServerStatus> TestConnections()
        {
            return this._telemetryProvider.TestConnections();
        }


        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false, the inner provider is not touched. The settings and notifier are
        /// never disposed here, because this class does not own them.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this._disposed)
            {
                return;
            }

            if (disposing)
            {
                (this._telemetryProvider as IDisposable)?.Dispose();
            }

            this._disposed = true;
        }
    }
}
