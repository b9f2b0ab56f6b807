/*
 * Supplies a default file path for an embedded installer UI DLL, placed beside the running
 * assembly; the untyped overload casts its holder and defers to the typed one.
 */
using System.IO;
using System.Reflection;

namespace SelraTix.Package.Defaults;

[DefaultValueMetadata("Default GALBERIO installer wizard.", false)]
public class EmbeddedUIDllValueProvider : IDefaultValueProvider<MsiInstallDialog, string>, IDefaultValueProvider {
    /// <summary>
    /// Resolves against the executing assembly's folder, not the working directory.
    /// </summary>
    public string Provide(BasePackage package, MsiInstallDialog propertyHolder) =>
        Path.Combine(
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
            "SelraTix.Msi.EmbeddedUI.dll");

    /// <summary>
    /// A non-null holder of another type throws InvalidCastException here.
    /// </summary>
    public object Provide(BasePackage package, object propertyHolder) =>
        Provide(package, (MsiInstallDialog)propertyHolder);
}
