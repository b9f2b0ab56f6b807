using SelraTix.Commons;

namespace SelraTix.Package.Builder;

/// <summary>
/// Builds the packages that a package definition file asks for (see PackageBuilder).
/// </summary>
public interface IPackageBuilder
{
    /// <summary>
    /// buildProps holds the "$.name" = value pairs given for the build; progress, warnings and
    /// validation errors are reported through progressCallback.
    /// </summary>
    void Build(string packagePath, IDictionary<string, string> buildProps, ProgressCallback progressCallback);
}
