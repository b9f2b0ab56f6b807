namespace SelraTix.Package.Builder;

public interface IPackageMerger
{
    /// <summary>
    /// Fills an output-specific section (MSI or MSIX) with the common values of the package and
    /// returns it ready for its builder.
    /// </summary>
    T Merge<T>(Package package, T outputPackage) where T : BasePackage;
}
