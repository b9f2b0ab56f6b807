/*
 * Defaults the MSIX display name to the package's PackageName. The untyped overload casts the
 * holder to MsixPackage.
 */
namespace SelraTix.Package.Defaults;

internal class MsixPackageDisplayNameProvider : IDefaultValueProvider<MsixPackage, string>
{
	public string Provide(BasePackage package, MsixPackage propertyHolder)
	{
		return propertyHolder.PackageName;
	}

	public object Provide(BasePackage package, object propertyHolder)
	{
		return Provide(package, (MsixPackage)propertyHolder);
	}
}
