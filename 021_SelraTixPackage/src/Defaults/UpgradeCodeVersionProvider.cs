/*
 * Defaults a secondary upgrade code's version to the package's own Version. The untyped overload
 * casts the holder.
 */
namespace SelraTix.Package.Defaults;

public class UpgradeCodeVersionProvider : IDefaultValueProvider<SecondaryUpgradeCode, string>
{
	public string Provide(BasePackage package, SecondaryUpgradeCode propertyHolder)
	{
		return package.Version;
	}

	public object Provide(BasePackage package, object propertyHolder)
	{
		return Provide(package, (SecondaryUpgradeCode)propertyHolder);
	}
}
