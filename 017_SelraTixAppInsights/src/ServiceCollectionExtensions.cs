/*
 * Registers one TelemetryProvider, built immediately from the given settings, as the singleton
 * ITelemetryProvider, so every resolution shares that instance.
 */
using Microsoft.Extensions.DependencyInjection;

namespace SelraTix.AppInsights
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddMpAppInsights(this IServiceCollection services, string connectionString,
            string controlUrl, string subscriptionKey)
        {
            return services.AddSingleton<ITelemetryProvider>(new TelemetryProvider(connectionString, controlUrl,
                subscriptionKey));
        }
    }
}
