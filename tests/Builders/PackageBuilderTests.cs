using System.IO.Compression;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package.Builder;
using Xunit;

namespace SelraTix.Tests.Builders;

/// <summary>
/// Builds packages from a package JSON written here, through the package builder as galberio
/// wires it, and reads the results back.
/// </summary>
[Collection("MsiDatabase")]
public class PackageBuilderTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("pkgbuild").FullName;
    private readonly List<ProgressCallback> _errors = new();

    public void Dispose() => Directory.Delete(_dir, true);

    private string OutputDirectory => System.IO.Path.Combine(_dir, "out");

    private static string Json(string value) => System.Text.Json.JsonSerializer.Serialize(value);

    /// <summary>
    /// Two files, a registry value, a shortcut and (for the MSI) a property; extraMsi is put into
    /// the "msi" section, extraEntries in front of the files, extraRegistries in front of the value.
    /// </summary>
    private string WritePackage(string outputTypes, string readmeSource = null, string extraMsi = "", string extraEntries = "", string extraRegistries = "")
    {
        string app = System.IO.Path.Combine(_dir, "app.exe");
        string readme = System.IO.Path.Combine(_dir, "readme.txt");
        File.WriteAllText(app, "MZ app");
        File.WriteAllText(readme, "Read me");
        string json = $$"""
            {
              "outputTypes": [ {{outputTypes}} ],
              "packageName": "Sample App",
              "publisher": "CN=Sample Corp",
              "version": "1.2.3",
              "platform": "x64",
              "outputDirectory": {{Json(OutputDirectory)}},
              "fileSystemEntries": [
                {{extraEntries}}
                { "sourcePath": {{Json(app)}}, "targetPath": "C:\\Program Files\\Sample App\\app.exe" },
                { "sourcePath": {{Json(readmeSource ?? readme)}}, "targetPath": "C:\\Program Files\\Sample App\\readme.txt" }
              ],
              "registries": [
                {{extraRegistries}}
                { "key": "HKEY_LOCAL_MACHINE\\SOFTWARE\\Sample", "name": "Home", "value": "C:\\Sample" }
              ],
              "shortcuts": [
                { "name": "Sample App", "target": "C:\\Program Files\\Sample App\\app.exe" }
              ],
              "msi": {
                {{extraMsi}}
                "upgradeCode": "{6F2C1B7A-0A3E-4C55-9C11-2B9D1E0F4A77}",
                "properties": [ { "name": "SAMPLEPROP", "value": "sample value" } ]
              }
            }
            """;
        string path = System.IO.Path.Combine(_dir, "package.json");
        File.WriteAllText(path, json);
        return path;
    }

    private void Build(string packagePath)
    {
        IPackageBuilder builder = new ServiceCollection().AddMpPackageBuilder().BuildServiceProvider().GetRequiredService<IPackageBuilder>();
        builder.Build(packagePath, new Dictionary<string, string>(), new ProgressCallback(callback =>
        {
            if (callback.Severity == ProgressCallback.MessageSeverity.Error)
            {
                _errors.Add(callback);
            }
        }));
    }

    private static List<MsiDataRow> Rows(string table) => MsiDatabaseManager.GetDatabase().FindTable(table).Rows.ToList();

    [Fact]
    public void MsiHoldsTheFilesRegistryShortcutPropertyAndCabinet()
    {
        Build(WritePackage("\"msi\""));

        string msi = System.IO.Path.Combine(OutputDirectory, "Sample App 1.2.3.msi");
        MsiDatabaseManager.OpenDatabase(msi);
        try
        {
            Assert.Equal(new[] { "app.exe", "readme.txt" }, Rows("File").Select(row => row["File"].ValueAsString()).Order());
            List<MsiDataRow> components = Rows("Component");
            foreach (MsiDataRow file in Rows("File"))
            {
                MsiDataRow component = Assert.Single(components, row => row["Component"].ValueAsString() == file["Component_"].ValueAsString());
                Assert.Equal(file["File"].ValueAsString(), component["KeyPath"].ValueAsString());
            }

            MsiDataRow registry = Assert.Single(Rows("Registry"));
            Assert.Equal(2, registry["Root"].Value.ToInt());
            Assert.Equal(@"SOFTWARE\Sample", registry["Key"].ValueAsString());
            Assert.Equal("Home", registry["Name"].ValueAsString());
            Assert.Equal(@"C:\Sample", registry["Value"].ValueAsString());

            MsiDataRow shortcut = Assert.Single(Rows("Shortcut"));
            Assert.EndsWith("Sample App", shortcut["Name"].ValueAsString());
            Assert.Equal("app.exe_C", shortcut["Component_"].ValueAsString());

            Assert.Equal("sample value", MsiDatabaseUtils.GetProperty("SAMPLEPROP"));
            Assert.Equal("1.2.3", MsiDatabaseUtils.GetProperty("ProductVersion"));

            // The cabinet is inside the package; its files are taken out beside it, where the
            // build left nothing else.
            MsiDataRow media = Assert.Single(Rows("Media"));
            Assert.Equal("#Disk1.cab", media["Cabinet"].ValueAsString());
            string layout = System.IO.Path.Combine(OutputDirectory, "Program Files");
            if (Directory.Exists(layout))
            {
                Directory.Delete(layout, true);
            }

            MsiDatabaseManager.GetDatabase().ExtractCab("#Disk1.cab");
            Assert.Equal("MZ app", File.ReadAllText(System.IO.Path.Combine(layout, "Sample App", "app.exe")));
            Assert.Equal("Read me", File.ReadAllText(System.IO.Path.Combine(layout, "Sample App", "readme.txt")));
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }

        Assert.Empty(_errors);
    }

    [Fact]
    public void DefaultValueOfTheDataSourcesKeyIsNoDataSource()
    {
        Build(WritePackage("\"msi\"", extraRegistries: """
            { "key": "HKEY_LOCAL_MACHINE\\SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources", "value": "" },
            { "key": "HKEY_LOCAL_MACHINE\\SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources", "name": "SampleDSN", "value": "SQL Server" },
            """));

        MsiDatabaseManager.OpenDatabase(System.IO.Path.Combine(OutputDirectory, "Sample App 1.2.3.msi"));
        try
        {
            MsiDataRow dataSource = Assert.Single(Rows("ODBCDataSource"));
            Assert.Equal("SampleDSN", dataSource["Description"].ValueAsString());
            Assert.Equal("SQL Server", dataSource["DriverDescription"].ValueAsString());
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }

        Assert.Empty(_errors);
    }

    [Fact]
    public void OutputFileNameWithTheExtensionInCapitalsGetsNoSecondExtension()
    {
        Build(WritePackage("\"msi\"", extraMsi: "\"outputFileName\": \"Sample App.MSI\","));

        Assert.Empty(_errors);
        Assert.Equal("Sample App.MSI", System.IO.Path.GetFileName(Assert.Single(Directory.GetFiles(OutputDirectory))));
    }

    [Fact(Skip = "MSIX builds fail on this machine inside 009: asset images go through System.Drawing (GDI+), registry values through shell32 CommandLineToArgvW, and Windows target paths are taken apart by System.IO.Path, so both files land on one entry.")]
    public void MsixIsAZipWithManifestAndBlockMap()
    {
        Build(WritePackage("\"msix\""));

        Assert.Empty(_errors);
        using ZipArchive msix = ZipFile.OpenRead(Assert.Single(Directory.GetFiles(OutputDirectory, "*.msix")));
        XElement manifest = XElement.Load(msix.GetEntry("AppxManifest.xml")!.Open());
        XNamespace ns = manifest.Name.Namespace;
        XElement identity = manifest.Element(ns + "Identity")!;
        Assert.Equal("CN=Sample Corp", (string)identity.Attribute("Publisher"));
        Assert.Equal("1.2.3.0", (string)identity.Attribute("Version"));
        Assert.Contains("Sample", (string)identity.Attribute("Name"));
        Assert.Equal("Sample App", manifest.Element(ns + "Properties")!.Element(ns + "DisplayName")!.Value);

        string[] entries = msix.Entries.Select(entry => entry.FullName).ToArray();
        Assert.Contains(entries, name => name.EndsWith("Sample App/app.exe") || name.EndsWith("Sample%20App/app.exe"));
        Assert.Contains(entries, name => name.EndsWith("Sample App/readme.txt") || name.EndsWith("Sample%20App/readme.txt"));
        string executable = (string)manifest.Descendants(ns + "Application").Single().Attribute("Executable");
        Assert.Matches(@"Sample App[\\/]app\.exe$", executable);

        XElement blockMap = XElement.Load(msix.GetEntry("AppxBlockMap.xml")!.Open());
        string[] mapped = blockMap.Elements(blockMap.Name.Namespace + "File").Select(file => (string)file.Attribute("Name")).ToArray();
        string[] packaged = entries.Where(name => name != "AppxBlockMap.xml" && name != "[Content_Types].xml" && !name.StartsWith("AppxSignature")).ToArray();
        Assert.Equal(packaged.Select(Uri.UnescapeDataString).Select(name => name.Replace('/', '\\')).Order(), mapped.Order());
    }

    [Fact]
    public void MissingSourceFileStopsTheBuildWithTheValidatorsMessage()
    {
        string missing = System.IO.Path.Combine(_dir, "gone.txt");

        Build(WritePackage("\"msi\"", readmeSource: missing));

        ProgressCallback error = Assert.Single(_errors);
        Assert.Equal($"$.fileSystemEntries.1.sourcePath | File not found - \"{missing}\".", error.Message);
        Assert.False(Directory.Exists(OutputDirectory));
    }

    /// <summary>
    /// A folder entry brings every file under it, below its target; a target ending in a
    /// backslash is a folder that gets the file's name.
    /// </summary>
    [Fact]
    public void FolderEntriesAreExpandedUnderTheirTarget()
    {
        string data = Directory.CreateDirectory(System.IO.Path.Combine(_dir, "data", "sub")).Parent!.FullName;
        File.WriteAllText(System.IO.Path.Combine(data, "a.txt"), "a");
        File.WriteAllText(System.IO.Path.Combine(data, "sub", "b.txt"), "b");
        string library = System.IO.Path.Combine(_dir, "lib.dll");
        File.WriteAllText(library, "dll");

        Build(WritePackage("\"msi\"", extraEntries: $$"""
            { "sourcePath": {{Json(data)}}, "targetPath": "C:\\Program Files\\Sample App\\data" },
            { "sourcePath": {{Json(library)}}, "targetPath": "C:\\Program Files\\Sample App\\" },
            """));

        MsiDatabaseManager.OpenDatabase(System.IO.Path.Combine(OutputDirectory, "Sample App 1.2.3.msi"));
        try
        {
            Assert.Equal(new[] { "a.txt", "app.exe", "b.txt", "lib.dll", "readme.txt" }, Rows("File").Select(row => row["File"].ValueAsString()).Order());
            Assert.Equal(@"Sample App\data\sub", DirectoryOf("b.txt"));
            Assert.Equal(@"Sample App\data", DirectoryOf("a.txt"));
            Assert.Equal("Sample App", DirectoryOf("lib.dll"));
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }

        Assert.Empty(_errors);
    }

    /// <summary>
    /// The folders of the file's component up to "Program Files", by their long names.
    /// </summary>
    private static string DirectoryOf(string fileKey)
    {
        string componentKey = Rows("File").Single(row => row["File"].ValueAsString() == fileKey)["Component_"].ValueAsString();
        string directoryKey = Rows("Component").Single(row => row["Component"].ValueAsString() == componentKey)["Directory_"].ValueAsString();
        var names = new List<string>();
        for (MsiDataRow directory = Rows("Directory").Single(row => row["Directory"].ValueAsString() == directoryKey);
             directory["Directory"].ValueAsString() != "Program_Files_dir";
             directory = Rows("Directory").Single(row => row["Directory"].ValueAsString() == directory["Directory_Parent"].ValueAsString()))
        {
            names.Insert(0, directory["DefaultDir"].ValueAsString().Split('|').Last());
        }

        return string.Join('\\', names);
    }

    [Fact]
    public void ExeCustomActionIsAddedOnceAndSequencedAtTheEnd()
    {
        Build(WritePackage("\"msi\"", extraMsi: """
            "customActions": { "exe": [ { "name": "RunApp", "filePath": "C:\\Program Files\\Sample App\\app.exe", "arguments": "/quiet", "condition": "NOT Installed" } ] },
            """));

        MsiDatabaseManager.OpenDatabase(System.IO.Path.Combine(OutputDirectory, "Sample App 1.2.3.msi"));
        try
        {
            MsiDataRow action = Assert.Single(Rows("CustomAction"), row => row["Action"].ValueAsString() == "RunApp");
            Assert.Equal(3090, action["Type"].Value.ToInt());
            Assert.Equal("app.exe", action["Source"].ValueAsString());
            Assert.Equal("/quiet", action["Target"].ValueAsString());

            List<MsiDataRow> sequence = Rows("InstallExecuteSequence");
            MsiDataRow runApp = Assert.Single(sequence, row => row["Action"].ValueAsString() == "RunApp");
            Assert.Equal("NOT Installed", runApp["Condition"].ValueAsString());
            int finalize = sequence.Single(row => row["Action"].ValueAsString() == "InstallFinalize")["Sequence"].Value.ToInt();
            Assert.True(runApp["Sequence"].Value.ToInt() < finalize);
            Assert.DoesNotContain(sequence, row => row["Action"].ValueAsString() != "RunApp" && row["Sequence"].Value.ToInt() == runApp["Sequence"].Value.ToInt());
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }

        Assert.Empty(_errors);
    }

    /// <summary>
    /// A context for single MSIX build steps: no package writer, the given files, no registry.
    /// </summary>
    private static SelraTix.Msix.Builder.MsixBuildContext MsixContext(params SelraTix.Package.FileSystemEntry[] entries) =>
        new(new SelraTix.Package.MsixPackage { FileSystemEntries = entries.ToList(), Registries = new List<SelraTix.Package.Registry>() },
            null, new SelraTix.Msix.Package.Package(), ProgressCallback.Empty);

    [Fact]
    public void MsixFilesStepFailsOnASourceItCannotRead()
    {
        string missing = System.IO.Path.Combine(_dir, "gone.txt");
        var context = MsixContext(new SelraTix.Package.FileSystemEntry { SourcePath = missing, TargetPath = @"C:\Program Files\Sample App\gone.txt" });

        Assert.ThrowsAny<IOException>(() => new SelraTix.Msix.Builder.AddFilesOperation().Execute(context));
    }

    [Fact]
    public void MsixPackageDependenciesKeepTheRuntimeDependencyOfDesktopShortcuts()
    {
        var context = MsixContext();
        context.Request.PackageDependencies = new() { new() { Name = "Contoso.Framework", Publisher = "CN=Contoso", MinVersion = "1.0.0.0" } };
        // As the shortcuts step leaves it when it writes a desktop shortcut.
        context.Manifest.Dependencies = new SelraTix.Msix.Package.CT_Dependencies
        {
            Items = new object[] { new SelraTix.Msix.Package.CT_DependenciesPackageDependency { Name = "Microsoft.WindowsAppRuntime.1.5", MinVersion = "5001.178.1908.0", Publisher = "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US" } }
        };

        new SelraTix.Msix.Builder.AddPackageDependenciesOperation().Execute(context);

        Assert.Equal(new[] { "Microsoft.WindowsAppRuntime.1.5", "Contoso.Framework" },
            context.Manifest.Dependencies.Items.Cast<SelraTix.Msix.Package.CT_DependenciesPackageDependency>().Select(dependency => dependency.Name));
    }
}
