/*
 * Defaults the MSIX publisher display name to the package's Publisher. The untyped overload casts
 * the holder to MsixPackage.
 */
namespace SelraTix.Package.Defaults;

internal class MsixPublisherDisplayNameProvider : IDefaultValueProvider<MsixPackage, string>
{
	public string Provide(BasePackage package, MsixPackage propertyHolder)
	{
		return propertyHolder.Publisher;
	}

	public object Provide(BasePackage package, object propertyHolder)
	{
		return Provide(package, (MsixPackage)propertyHolder);
	}
}
