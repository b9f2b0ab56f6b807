namespace SelraTix.Package.Builder;

/// <summary>
/// A value set in the section wins over the common one; lists are combined, common entries first.
/// The build folders, which the package file does not hold, are set here: the package is built in
/// its output directory, and temporary and staged files go to a folder of their own under the
/// system temporary directory.
/// </summary>
public class PackageMerger : IPackageMerger
{
    public T Merge<T>(Package package, T outputPackage) where T : BasePackage
    {
        outputPackage.PackageName ??= package.PackageName;
        outputPackage.Publisher ??= package.Publisher;
        outputPackage.Version ??= package.Version;
        outputPackage.Icon ??= package.Icon;
        outputPackage.InstallDir ??= package.InstallDir;
        outputPackage.Platform ??= package.Platform;
        outputPackage.CompressionLevel ??= package.CompressionLevel;
        outputPackage.OutputDirectory ??= package.OutputDirectory;
        outputPackage.OutputFileName ??= package.OutputFileName;
        outputPackage.DigitalSignature ??= package.DigitalSignature;

        outputPackage.FileSystemEntries = Combine(package.FileSystemEntries, outputPackage.FileSystemEntries);
        outputPackage.Registries = Combine(package.Registries, outputPackage.Registries);
        outputPackage.Shortcuts = Combine(package.Shortcuts, outputPackage.Shortcuts);
        outputPackage.UrlShortcuts = Combine(package.UrlShortcuts, outputPackage.UrlShortcuts);
        outputPackage.EnvironmentVariables = Combine(package.EnvironmentVariables, outputPackage.EnvironmentVariables);
        outputPackage.FileAssociations = Combine(package.FileAssociations, outputPackage.FileAssociations);
        outputPackage.ContextMenu = Combine(package.ContextMenu, outputPackage.ContextMenu);
        outputPackage.Services = Combine(package.Services, outputPackage.Services);
        outputPackage.Startup = Combine(package.Startup, outputPackage.Startup);
        outputPackage.FirewallExceptions = Combine(package.FirewallExceptions, outputPackage.FirewallExceptions);

        string workDirectory = Path.Combine(Path.GetTempPath(), "SelraTix Dev", Guid.NewGuid().ToString("N"));
        outputPackage.BuildDirectory ??= outputPackage.OutputDirectory;
        outputPackage.TempDirectory ??= Path.Combine(workDirectory, "Temp");
        outputPackage.StagingDirectory ??= Path.Combine(workDirectory, "Staging");
        return outputPackage;
    }

    /// <summary>
    /// Always a new list, so the builders may add to it without changing the common one.
    /// </summary>
    private static IList<TItem> Combine<TItem>(IList<TItem>? common, IList<TItem>? specific)
    {
        var combined = new List<TItem>(common ?? []);
        combined.AddRange(specific ?? []);
        return combined;
    }
}
