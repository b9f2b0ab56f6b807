/*
 * Registers TelemetrySettings and the suite ITelemetryProvider as singletons. The provider factory
 * reads the settings and builds the inner SelraTix.Telemetry provider from their endpoint values.
 * It then wraps that provider with an offline notifier, which is optional.
 */
using SelraTix.Telemetry;
using Microsoft.Extensions.DependencyInjection;

namespace SelraTix.Suite.Telemetry
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddTelemetry(this IServiceCollection services, string configPath = TelemetrySettings.TelemetrySettingsFileName)
        {
            return services
                .AddSingleton(sp => new TelemetrySettings(configPath))
                .AddSingleton<ITelemetryProvider>(sp =>
                {
                    var settings = sp.GetService<TelemetrySettings>();
                    // The full name is needed because the suite's own wrapper class is also called
                    // TelemetryProvider.
                    ITelemetryProvider telemetryProvider = new SelraTix.Telemetry.TelemetryProvider(settings.ConnectionString, settings.ControlUrl, settings.SubscriptionKey);
                    // GetService returns null when no notifier is registered; the wrapper then
                    // skips offline notifications.
                    var offlineNotificationProvider = sp.GetService<ITelemetryOfflineNotificationProvider>();
                    return new TelemetryProvider(settings, telemetryProvider, offlineNotificationProvider);
                });
        }

    }
}
