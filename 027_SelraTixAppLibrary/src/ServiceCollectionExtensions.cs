/*
 * Registers the library client and search service as singletons, so the library is fetched and
 * indexed once per container.
 */
using Microsoft.Extensions.DependencyInjection;

namespace SelraTix.AppLibrary
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddMpAppLibrary(this IServiceCollection services)
        {
            return services.AddSingleton<AppLibraryClient>().AddSingleton<AppLibrarySearchService>();
        }
    }
}
