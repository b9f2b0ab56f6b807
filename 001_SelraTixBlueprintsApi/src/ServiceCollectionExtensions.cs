using Microsoft.Extensions.DependencyInjection;
using Microsoft.Kiota.Abstractions.Authentication;
using Microsoft.Kiota.Http.HttpClientLibrary;
using Microsoft.Kiota.Serialization.Json;
using System;

namespace SelraTix.Blueprints.Api;

/// <summary>
/// Extension methods for registering the Blueprints API client with the DI container.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers <see cref="BlueprintsApiClient"/> as a singleton with an <see cref="HttpClientRequestAdapter"/>.
    /// </summary>
    /// <param name="services">The service collection.</param>
    /// <param name="baseUrl">The base URL of the API (e.g. "http://localhost:5000/api/v1").</param>
    /// <param name="authenticationProviderFactory">
    /// Optional factory to create an <see cref="IAuthenticationProvider"/>.
    /// If not provided, uses anonymous authentication.
    /// </param>
    /// <returns>The service collection for chaining.</returns>
    public static IServiceCollection AddBlueprintsApi(
        this IServiceCollection services,
        string baseUrl,
        Func<IServiceProvider, IAuthenticationProvider>? authenticationProviderFactory = null)
    {
        // Checked here, at registration, rather than when the client is first resolved.
        ArgumentException.ThrowIfNullOrWhiteSpace(baseUrl);

        services.AddSingleton(sp =>
        {
            var httpClient = new System.Net.Http.HttpClient();
            // Without a factory, requests go out with no credentials attached.
            var authProvider = authenticationProviderFactory?.Invoke(sp) ?? new AnonymousAuthenticationProvider();
            var adapter = new HttpClientRequestAdapter(authProvider, new JsonParseNodeFactory(), new JsonSerializationWriterFactory(), httpClient)
            {
                BaseUrl = baseUrl.TrimEnd('/')
            };
            // The client is a singleton, so this one adapter and HttpClient serve every caller for
            // the container's lifetime.
            return new BlueprintsApiClient(adapter);
        });

        return services;
    }
}
