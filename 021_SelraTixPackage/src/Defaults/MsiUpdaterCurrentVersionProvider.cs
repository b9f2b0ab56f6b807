/*
 * Supplies the updater's current version, falling back to the package version when the updater's
 * value is null.
 */
namespace SelraTix.Package.Defaults;

internal class MsiUpdaterCurrentVersionProvider : IDefaultValueProvider<MsiUpdater, string>
{
    public string Provide(BasePackage package, MsiUpdater propertyHolder)
    {
        return propertyHolder.CurrentVersion ?? package.Version;
    }

    /// <summary>
    /// The untyped overload casts the holder, so a holder of another type throws
    /// InvalidCastException.
    /// </summary>
    public object Provide(BasePackage package, object propertyHolder) => Provide(package, (MsiUpdater)propertyHolder);
}
