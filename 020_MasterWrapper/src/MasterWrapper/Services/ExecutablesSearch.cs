/*
 * Collects the executable names an installer package launches. Names come from MSI shortcut
 * targets, from an APPX/MSIX manifest plus an optional config.json, or from each inner package of
 * a bundle. The database and single-package searches drop names listed in the comma-separated
 * ProcessesToCloseExclusion setting, which is read from the service container.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Services;
using MasterWrapper.Extensions;
using System.IO.Compression;
using System.Text.Json;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MasterWrapper.Services;

public static class ExecutablesSearch
{
    /// <summary>
    /// The exclusion set compares strings case-sensitively, so "Foo" does not exclude "foo".
    /// </summary>
    public static List<string> SearchDatabase(MsiDatabase database)
    {
        var execlusion = Ioc.Default.GetService<MwAppSettings>().ProcessesToCloseExclusion.SafeToString();
        var exclusionSet = new HashSet<string>(
            execlusion.Split(',', StringSplitOptions.RemoveEmptyEntries)
        );
        var results = MsiShortcutUtils.GetShortcutTargetExecutables(database, exclusionSet);
        return results;
    }

    public static List<string> SearchAppx(string filePath)
    {
        using var archive = ZipFile.OpenRead(filePath);
        return SearchAppx(archive);
    }

    /// <summary>
    /// Returns empty when there is no AppxManifest.xml or no Applications element. Names from
    /// config.json seed the list. Each Application's Executable is then added without its
    /// extension, so "tool.exe" becomes "tool". An entry is skipped if it is empty, excluded,
    /// already listed, or starts with PsfLauncher.
    /// </summary>
    public static List<string> SearchAppx(ZipArchive archive)
    {
        var manifestEntry = archive.GetEntryIgnoreCase("AppxManifest.xml");
        if (manifestEntry is null)
            return [];

        using var stream = manifestEntry.Open();
        var xml = XDocument.Load(stream);

        // Find the Applications node regardless of namespace/prefix
        var appsElement = xml.Root.XPathSelectElement(
            "//*[local-name()='Applications']"
        );
        var executables = new List<string>();
        if (appsElement is null)
            return [];

        // check config.json
        var configJsonEntry = archive.GetEntryIgnoreCase("config.json");
        if (configJsonEntry is not null)
        {
            executables = GetExecutableFromJson(configJsonEntry);
        }


        var execlusion = Ioc.Default.GetService<MwAppSettings>().ProcessesToCloseExclusion.SafeToString();
        var exclusionSet = new HashSet<string>(
            execlusion.Split(',', StringSplitOptions.RemoveEmptyEntries)
        );
        foreach (var app in appsElement.XPathSelectElements("//*[local-name()='Application']"))
        {
            var exe = app.Attribute("Executable")?.Value;
            if (exe.IsNotEmpty()
                && !exclusionSet.Contains(exe)
                && !exclusionSet.Contains(Path.GetFileNameWithoutExtension(exe))
                && !executables.Contains(exe)
                && !exe.StartsWith("PsfLauncher", StringComparison.OrdinalIgnoreCase)
            )
            {
                executables.Add(Path.GetFileNameWithoutExtension(exe));
            }
        }

        return executables.Distinct().ToList();
    }

    /// <summary>
    /// The inner package extension is the first five characters of the bundle's own, so
    /// ".msixbundle" gives ".msix". A shorter extension yields an empty result. Root-level entries
    /// with that extension are opened as nested zips, and their results are concatenated without
    /// de-duplication.
    /// </summary>
    public static List<string> SearchAppxBundle(string filePath)
    {
        var executables = new List<string>();
        using var archive = ZipFile.OpenRead(filePath);
        var allPackageExtension = Path.GetExtension(filePath);
        var allPackageExtensionShortened = allPackageExtension.Length < 5 ? null : allPackageExtension.Substring(0, 5);
        if (allPackageExtensionShortened.IsNotEmpty())
            foreach (var entry in archive.Entries
                .Where(entry => Path.GetDirectoryName(entry.FullName) == string.Empty)
                .Where(entry => Path.GetExtension(entry.FullName).Equals(allPackageExtensionShortened, StringComparison.OrdinalIgnoreCase)))
            {
                using var innerStream = entry.Open();
                using var subArchive = new ZipArchive(innerStream, ZipArchiveMode.Read);
                executables.AddRange(SearchAppx(subArchive));
            }
        return executables;
    }

    /// <summary>
    /// GetProperty throws KeyNotFoundException if "applications" or any item's "executable" is
    /// missing. The result holds distinct names without directory or extension.
    /// </summary>
    private static List<string> GetExecutableFromJson(ZipArchiveEntry configJsonEntry)
    {
        using var stream = configJsonEntry.Open();
        using var doc = JsonDocument.Parse(stream);

        var appsElement = doc.RootElement.GetProperty("applications");
        return appsElement.EnumerateArray()
            .Select(app => app.GetProperty("executable").GetString())
            .Select(path => Path.GetFileNameWithoutExtension(path))
            .Distinct()
            .ToList();
    }
}
