/*
 * Registers one shared telemetry provider in the dependency injection container, created on first
 * resolve from the given connection string, control URL and subscription key.
 */
using Microsoft.Extensions.DependencyInjection;

namespace SelraTix.Telemetry
{
  public static class ServiceCollectionExtensions
  {
    public static IServiceCollection AddTelemetry(this IServiceCollection services, string connectionString, string controlUrl, string subscriptionKey)
    {
      return services.AddSingleton<ITelemetryProvider>(sp =>
      {
        return new TelemetryProvider(connectionString, controlUrl, subscriptionKey);
      });
    }
  }
}
