using BriroVex.Exclusions;
using BriroVex.Snapshots;
using Microsoft.Win32;
using Xunit;

namespace SelraTix.Tests.Mrp;

public class SnapshotRulesTests : MrpTestBase
{
    [Fact]
    public void Compare_ReportsNewAndChangedEntriesOnly_AfterSavingAndLoading()
    {
        var before = new Snapshot
        {
            Files =
            {
                FileEntry("/r/same.txt", 1, 1), FileEntry("/r/touched.txt", 1, 1), FileEntry("/r/removed.txt", 1, 1), FolderEntry("/r/dir", 1)
            },
            RegistryKeys = { Key(@"HKEY_CURRENT_USER\Software\App", ("Name", RegistryValueKind.String, "x"), ("Count", RegistryValueKind.DWord, 1),
                ("Data", RegistryValueKind.Binary, new byte[] { 1, 2 }), ("List", RegistryValueKind.MultiString, new[] { "a", "b" })) }
        };
        var after = new Snapshot
        {
            Files =
            {
                FileEntry("/r/same.txt", 1, 1), FileEntry("/r/touched.txt", 1, 2), FileEntry("/r/new.txt", 1, 1), FolderEntry("/r/dir", 5), FolderEntry("/r/newdir", 1)
            },
            RegistryKeys = { Key(@"HKEY_CURRENT_USER\Software\App", ("Name", RegistryValueKind.String, "x"), ("Count", RegistryValueKind.DWord, 2),
                ("Data", RegistryValueKind.Binary, new byte[] { 1, 2 }), ("List", RegistryValueKind.MultiString, new[] { "a", "c" }),
                ("Big", RegistryValueKind.QWord, 5L)) }
        };

        var differences = new SnapshotService(new FileSystemExclusionConfig(), new RegistryExclusionConfig())
            .Compare(SaveAndLoad(before, "before"), SaveAndLoad(after, "after"));

        Assert.Equal(new[] { "/r/touched.txt", "/r/new.txt", "/r/newdir" }, differences.Files.Select(file => file.PathOnDisk));
        Assert.Equal(new[] { "Count", "List", "Big" }, differences.Registries.Select(item => item.Name));
        Assert.Equal((2, 1), ((int)differences.Registries[0].Value, (int)differences.Registries[0].OriginalValue));
        Assert.Equal(new[] { "a", "c" }, (string[])differences.Registries[1].Value);
        Assert.Equal((RegistryValueKind.QWord, 5L, (object)null), (differences.Registries[2].Type, (long)differences.Registries[2].Value, differences.Registries[2].OriginalValue));
    }

    [Fact]
    public void Exclusions_MarkedForCaptureStayOutOfTheSnapshot_TheOthersOutOfTheDifferences()
    {
        var root = Path.Combine(Folder, "root");
        WriteFile("root/App/app.txt", "app");
        WriteFile("root/App/trace.log", "log");
        WriteFile("root/Cache/entry.bin", "cache");
        WriteFile("appdata/SelraTix/Exclusions/FileSystemExclusions.xml",
            $"<Exclusions><Exclusion Path=\"{root}/Cache\" ExcludeAtCapture=\"true\" /><Exclusion Path=\"{root}/*.log\" /></Exclusions>");
        var snapshotPath = Path.Combine(Folder, "capture.snapshot");

        Run("captureSnapshots", "-path", root, "-output", snapshotPath);
        var snapshot = Snapshot.Load(snapshotPath);
        var differences = new SnapshotService(new FileSystemExclusionConfig(), new RegistryExclusionConfig()).Compare(new Snapshot(), snapshot);

        Assert.Equal(new[] { "App", "App/app.txt", "App/trace.log" }, snapshot.Files.Select(file => Path.GetRelativePath(root, file.Path)).Order());
        Assert.Equal(new[] { "App", "App/app.txt" }, differences.Files.Select(file => Path.GetRelativePath(root, file.PathOnDisk)).Order());
    }

    [Fact]
    public void Exclusions_APlainPathKeepsASiblingThatSharesItsNamePrefix()
    {
        var root = Path.Combine(Folder, "root");
        WriteFile("root/Cache/entry.bin", "cache");
        WriteFile("root/CacheData/data.bin", "data");
        WriteFile("appdata/SelraTix/Exclusions/FileSystemExclusions.xml",
            $"<Exclusions><Exclusion Path=\"{root}/Cache\" ExcludeAtCapture=\"true\" /></Exclusions>");
        WriteFile("appdata/SelraTix/Exclusions/RegistryExclusions.xml",
            @"<Exclusions><Exclusion Path=""HKEY_CURRENT_USER\Software\App"" /></Exclusions>");

        var differences = new SnapshotService(new FileSystemExclusionConfig(), new RegistryExclusionConfig()).Compare(new Snapshot(), new Snapshot
        {
            Files = { FileEntry(root + "/Cache/entry.bin", 1, 1), FileEntry(root + "/CacheData/data.bin", 1, 1) },
            RegistryKeys = { Key(@"HKEY_CURRENT_USER\Software\App\Sub", ("Old", RegistryValueKind.String, "x")),
                Key(@"HKEY_CURRENT_USER\Software\AppData", ("New", RegistryValueKind.String, "y")) }
        });

        Assert.Equal(new[] { "CacheData/data.bin" }, differences.Files.Select(file => Path.GetRelativePath(root, file.PathOnDisk)));
        Assert.Equal(new[] { "New" }, differences.Registries.Select(item => item.Name));
    }

    [Fact]
    public void Exclusions_ARuleAddedOrRemovedAtRunTimeTakesEffectAtOnce()
    {
        WriteFile("appdata/SelraTix/Exclusions/FileSystemExclusions.xml", "<Exclusions />");
        WriteFile("appdata/SelraTix/Exclusions/RegistryExclusions.xml", "<Exclusions />");
        var files = new FileSystemExclusionConfig();
        files.Add(new FileSystemExclusion { Path = Path.Combine(Folder, "Cache"), ExcludeAtCapture = true });
        var registry = new RegistryExclusionConfig();
        var rule = new RegistryExclusion { Path = @"HKEY_CURRENT_USER\Software\App", ExcludeAtCapture = true };
        registry.Add(rule);
        var excludedWhileListed = registry.IsExcluded(@"HKEY_CURRENT_USER\Software\App", null, false);
        registry.Remove(rule);

        Assert.True(files.IsExcludedAtCapture(Path.Combine(Folder, "Cache", "entry.bin"), false));
        Assert.True(excludedWhileListed);
        Assert.False(registry.IsExcludedAtCapture(@"HKEY_CURRENT_USER\Software\App", null, false));
    }

    private Snapshot SaveAndLoad(Snapshot snapshot, string name)
    {
        var path = Path.Combine(Folder, name + ".snapshot");
        snapshot.Save(path);
        return Snapshot.Load(path);
    }

    private static SnapshotFile FileEntry(string path, long size, long time) => new SnapshotFile { Path = path, Size = size, LastWriteTimeUtcTicks = time };

    private static SnapshotFile FolderEntry(string path, long time) => new SnapshotFile { Path = path, IsDirectory = true, LastWriteTimeUtcTicks = time };

    private static SnapshotRegistryKey Key(string path, params (string Name, RegistryValueKind Kind, object Value)[] values)
    {
        var key = new SnapshotRegistryKey { Path = path };
        key.Values.AddRange(values.Select(value => RegistryValue.Create(value.Name, value.Kind, value.Value)));
        return key;
    }
}
