/*
 * Chooses an install dialog by package type: MsiInstallDialog for MSI, MsixInstallDialog for MSIX,
 * null for any other package.
 */
namespace SelraTix.Package.Defaults;

[DefaultValueMetadata("Default SelraTix Dev install dialog.")]
public class InstallDialogProvider : IDefaultValueProvider<BasePackage, object> {
  public object Provide(BasePackage package, BasePackage propertyHolder) {
    // Delegates to the explicit interface method, so both overloads share one type check.
    return ((IDefaultValueProvider)this).Provide(package, propertyHolder);
  }

  object IDefaultValueProvider.Provide(BasePackage package, object propertyHolder) {
    if (package is MsiPackage) {
      return new MsiInstallDialog();
    }
    if (package is MsixPackage) {
      return new MsixInstallDialog();
    }

    return null!;
  }
}
