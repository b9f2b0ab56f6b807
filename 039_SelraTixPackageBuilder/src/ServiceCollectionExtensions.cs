using Microsoft.Extensions.DependencyInjection;
using SelraTix.Msi.Builder;
using SelraTix.Msix.Builder;
using SelraTix.Signature.Builder;

namespace SelraTix.Package.Builder;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers IPackageBuilder with everything it is built from: the package serializer,
    /// validator and default values (021), the MSI and MSIX builders and the signing builder.
    /// </summary>
    public static IServiceCollection AddMpPackageBuilder(this IServiceCollection services)
    {
        return services.AddMpPackage()
                       .AddSingleton<IPackageMerger, PackageMerger>()
                       .AddSingleton<IPropertyReferenceResolver, PropertyReferenceResolver>()
                       .AddSingleton<IDigitalSignatureBuilder, DigitalSignatureBuilder>()
                       .AddSingleton<MsiBuilder>()
                       .AddSingleton<MsixBuilder>()
                       .AddSingleton<IPackageBuilder, PackageBuilder>();
    }
}
