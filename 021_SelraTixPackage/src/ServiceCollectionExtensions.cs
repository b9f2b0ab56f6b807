/*
 * Registers the package serializer, validator and default-value applier as singletons. Each
 * AddSingleton returns the same collection, so the calls chain and the collection goes back to the
 * caller.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Serialization;
using SelraTix.Package.Validation;
using Microsoft.Extensions.DependencyInjection;

namespace SelraTix.Package
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddMpPackage(this IServiceCollection services)
        {
            return services.AddSingleton<IPackageSerializer, PackageJsonSerializer>()
                           .AddSingleton<IPackageValidator, PackageValidator>()
                           .AddSingleton<IPackageDefaultValueApplier, PackageDefaultValueApplier>();
        }
    }
}
