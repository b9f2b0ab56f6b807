/*
 * Builds the default output file name from the package name and version. For example, "MyApp
 * 1.2.0" becomes "MyApp 1.2.0.msi" for an MSI. Package types other than MSI and MSIX get no
 * extension.
 */
namespace SelraTix.Package.Defaults;

public class OutputFileNameProvider : IDefaultValueProvider<BasePackage, string>
{
	public string Provide(BasePackage package, BasePackage propertyHolder)
	{
		var outputFileName = $"{package.PackageName} {package.Version}";

		if (package is MsiPackage)
		{
			outputFileName += ".msi";
		}
		else if (package is MsixPackage)
		{
			outputFileName += ".msix";
		}

		return outputFileName;
	}

	public object Provide(BasePackage package, object propertyHolder)
	{
		return Provide(package, (BasePackage)propertyHolder);
	}
}
