using System.IO.Compression;
using BriroVex.Snapshots;
using BriroVexCL;
using Microsoft.Win32;
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Licensing;
using SelraTix.Updates;
using Xunit;

namespace SelraTix.Tests.Mrp;

public class MrpCommandTests : MrpTestBase
{
    [Fact]
    public void Help_PrintsUsage()
    {
        var previous = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        int exitCode;
        try
        {
            exitCode = Program.Main(new[] { "help" });
        }
        finally
        {
            Console.SetOut(previous);
        }

        Assert.Equal(0, exitCode);
        Assert.StartsWith("Usage: mrp.exe <command> [arguments]", output.ToString());
        foreach (var command in new[] { "captureSnapshots", "buildMsi", "applyTemplate", "activateLicense", "msixValidate", "disableUpdates", "PSADTtoIntunewin" })
        {
            Assert.Contains("  " + command, output.ToString());
        }
    }

    [Fact]
    public void NoCommand_OrUnknownCommand_PrintsTheExecutorsMessage()
    {
        var previous = Console.Error;
        var errors = new StringWriter();
        Console.SetError(errors);
        try
        {
            Assert.Equal(1, Program.Main(Array.Empty<string>()));
            Assert.Equal(1, Program.Main(new[] { "repackage" }));
        }
        finally
        {
            Console.SetError(previous);
        }

        var usage = "Type \"mrp.exe help\" for usage.";
        Assert.Equal($"Unrecognized command: {Environment.NewLine}{usage}{Environment.NewLine}Unrecognized command: repackage{Environment.NewLine}{usage}{Environment.NewLine}", errors.ToString());
    }

    [Fact]
    public void CaptureChangeCaptureBuild_GivesAnMsiHoldingExactlyTheChangedFiles()
    {
        UseLicense(NewLicense(pro: true));
        var root = Path.Combine(Folder, "root");
        WriteFile("root/App/a.txt", "first");
        WriteFile("root/App/same.txt", "unchanged");
        var before = Path.Combine(Folder, "before.snapshot");
        var after = Path.Combine(Folder, "after.snapshot");
        var msi = Path.Combine(Folder, "out", "repack.msi");

        Run("captureSnapshots", "-path", root, "-output", before);
        WriteFile("root/App/a.txt", "second version");
        WriteFile("root/App/Sub/c.txt", "new");
        Run("captureSnapshots", "-path", root, "-output", after);
        var output = Run("buildMsi", "-before", before, "-after", after, "-output", msi, "-productName", "Repack");

        Assert.Contains($"MSI built: \"{msi}\"", output);
        MsiDatabaseManager.OpenDatabase(msi);
        try
        {
            var database = MsiDatabaseManager.GetDatabase();
            var files = database.FindTable("File").Rows.ToDictionary(row => row["FileName"].ValueAsString(), row => row["FileSize"].Value.ToString());
            Assert.Equal(new Dictionary<string, string> { ["a.txt"] = "14", ["c.txt"] = "3" }, files);
            Assert.Equal("#data1.cab", database.FindTable("Media").Rows.Single()["Cabinet"].ValueAsString());
            Assert.NotNull(database.FindTable("_Streams").FindRows().Where("Name", "data1.cab").GetSingleResult());
            Assert.Equal("Repack", database.FindTable("Property").FindRows().Where("Property", "ProductName").GetSingleResult()["Value"].ValueAsString());
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }
    }

    [Fact]
    public void BuildMsi_FromSnapshotsWithoutDifferences_IsRefusedAndLeavesNoMsi()
    {
        UseLicense(NewLicense(pro: true));
        WriteFile("root/a.txt", "a");
        var snapshot = Path.Combine(Folder, "only.snapshot");
        var msi = Path.Combine(Folder, "none.msi");
        Run("captureSnapshots", "-path", Path.Combine(Folder, "root"), "-output", snapshot);

        var refused = Assert.Throws<SelraTix.Commons.AppRuntimeException>(() => Run("buildMsi", "-before", snapshot, "-after", snapshot, "-output", msi));

        Assert.Equal("No file system or registry differences were found between both snapshots", refused.Message);
        Assert.False(File.Exists(msi));
    }

    [Fact]
    public void BuildMsi_TakesNoDataSourceFromTheDefaultValueOfTheDataSourcesKey()
    {
        UseLicense(NewLicense(pro: true));
        var before = Path.Combine(Folder, "before.snapshot");
        var after = Path.Combine(Folder, "after.snapshot");
        var msi = Path.Combine(Folder, "repack.msi");
        new Snapshot().Save(before);
        var dataSources = new SnapshotRegistryKey { Path = @"HKEY_LOCAL_MACHINE\SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources" };
        dataSources.Values.Add(RegistryValue.Create("", RegistryValueKind.String, ""));
        dataSources.Values.Add(RegistryValue.Create("Sales", RegistryValueKind.String, "SQL Server"));
        new Snapshot { RegistryKeys = { dataSources } }.Save(after);

        Run("buildMsi", "-before", before, "-after", after, "-output", msi, "-productName", "Repack");

        MsiDatabaseManager.OpenDatabase(msi);
        try
        {
            var dataSource = Assert.Single(MsiDatabaseManager.GetDatabase().FindTable("ODBCDataSource").Rows);
            Assert.Equal("Sales", dataSource["Description"].ValueAsString());
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }
    }

    [Fact]
    public void BuildMsi_WithAValidLicenseThatIsNotPro_ExitsWith1AndLeavesNoMsi()
    {
        UseLicense(NewLicense(pro: false));
        WriteFile("root/a.txt", "a");
        var before = Path.Combine(Folder, "before.snapshot");
        var after = Path.Combine(Folder, "after.snapshot");
        var msi = Path.Combine(Folder, "repack.msi");
        Run("captureSnapshots", "-path", Path.Combine(Folder, "root"), "-output", before);
        WriteFile("root/b.txt", "b");
        Run("captureSnapshots", "-path", Path.Combine(Folder, "root"), "-output", after);

        var previous = Console.Error;
        var errors = new StringWriter();
        Console.SetError(errors);
        try
        {
            Assert.Equal(1, Program.Main(new[] { "buildMsi", "-before", before, "-after", after, "-output", msi }));
        }
        finally
        {
            Console.SetError(previous);
        }

        Assert.True(DependencyManager.Find<LicenseManager>().IsValid());
        Assert.Equal("Building an MSI needs a Pro license." + Environment.NewLine, errors.ToString());
        Assert.False(File.Exists(msi));
    }

    [Fact]
    public void ApplyTemplate_WritesTheTemplateIntoTheMsiTables()
    {
        var msi = Path.Combine(Folder, "app.msi");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Default.msi"), msi);
        WriteFile("appdata/SelraTix/Templates/Corporate/Properties.xml",
            "<TemplateProperties><TemplateProperty Name=\"ARPNOMODIFY\" Value=\"1\" Action=\"add\" ApplyOn=\"both\" /></TemplateProperties>");
        WriteFile("appdata/SelraTix/Templates/Corporate/SummaryInformation.xml",
            "<TemplateSummaryInformation Author=\"Packaging Team\" ApplyOn=\"MSI\" />");

        Run("applyTemplate", "-msi", msi, "-template", "Corporate");

        MsiDatabaseManager.OpenDatabase(msi);
        try
        {
            var database = MsiDatabaseManager.GetDatabase();
            Assert.Equal("1", database.FindTable("Property").FindRows().Where("Property", "ARPNOMODIFY").GetSingleResult()["Value"].ValueAsString());
            Assert.Equal("Packaging Team", database.SummaryInfo.Author);
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }

        var missing = Assert.Throws<ExceptionWithReadKey>(() => Run("applyTemplate", "-msi", msi, "-template", "Other"));
        Assert.StartsWith("Template \"Other\" does not exist", missing.Message);
    }

    [Fact]
    public void ApplyTemplate_AgainOnTheSameMsi_KeepsItsCustomActionAtTheTemplatesSequence()
    {
        var msi = Path.Combine(Folder, "app.msi");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Default.msi"), msi);
        WriteFile("appdata/SelraTix/Templates/Corporate/CustomActions.xml",
            "<TemplateCustomActions><TemplateCustomAction Action=\"SetCorporate\" Type=\"51\" Source=\"CORPORATE\" Target=\"1\" SequenceNumber=\"1400\" SequenceCondition=\"NOT Installed\" /></TemplateCustomActions>");
        WriteFile("appdata/SelraTix/Templates/Corporate/SummaryInformation.xml", "<TemplateSummaryInformation ApplyOn=\"MSI\" />");

        Run("applyTemplate", "-msi", msi, "-template", "Corporate");
        Run("applyTemplate", "-msi", msi, "-template", "Corporate");

        MsiDatabaseManager.OpenDatabase(msi);
        try
        {
            var sequence = MsiDatabaseManager.GetDatabase().FindTable("InstallExecuteSequence");
            Assert.Equal(1400, sequence.FindRows().Where("Action", "SetCorporate").GetSingleResult()["Sequence"].Value.ToInt());
            Assert.Equal(1401, sequence.FindRows().Where("Action", "InstallValidate").GetSingleResult()["Sequence"].Value.ToInt());
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }
    }

    [Fact]
    public void ActivateLicense_RefusesTheKey_AndWritesNoLicenseFile()
    {
        var refused = Assert.Throws<ExceptionWithReadKey>(() => Run("activateLicense", "-key", "PGxpY2Vuc2Uv", "-email", "user@example.com"));

        Assert.Equal("License was not activated: Invalid license key", refused.Message);
        Assert.False(File.Exists(Path.Combine(AppData, "SelraTix", "BriroVex", "license.lic")));
    }

    [Fact]
    public void MsixValidate_ReportsWhatIsWrongWithThePackage()
    {
        var manifest = "<Package xmlns=\"http://schemas.microsoft.com/appx/manifest/foundation/windows10\">" +
                       "<Identity Name=\"Contoso.App\" Publisher=\"CN=Contoso\" Version=\"{0}\" />" +
                       "<Applications><Application Id=\"App\" Executable=\"VFS\\ProgramFilesX64\\App\\{1}\" /></Applications></Package>";
        var broken = MakePackage("broken.msix", string.Format(manifest, "1.2", "tool.exe"));
        var valid = MakePackage("valid.msix", string.Format(manifest, "1.2.0.0", "app.exe"));

        string output = null;
        var failure = Assert.Throws<ExceptionWithReadKey>(() => output = Run("msixValidate", "-path", broken));
        output = Run("msixValidate", "-path", valid);

        Assert.EndsWith("is not a valid MSIX package: 2 error(s)", failure.Message);
        Assert.StartsWith("Warning: The package is not signed", output);
        Assert.Contains($"\"{valid}\" is a valid MSIX package (1 warning(s))", output);
    }

    [Fact]
    public void DisableUpdates_TrueAndFalse_ChangeTheSavedSetting()
    {
        var appFile = Path.Combine(AppContext.BaseDirectory, "updates.config");
        var existed = File.Exists(appFile);
        try
        {
            Run("disableUpdates", "true");
            Assert.True(new UpdatesSettings().DisableUpdates);

            Run("disableUpdates", "false");
            Assert.False(new UpdatesSettings().DisableUpdates);
        }
        finally
        {
            if (!existed)
            {
                File.Delete(appFile);
            }
        }
    }

    [Fact]
    public void PSADTtoIntunewin_ChecksItsInputBeforeDownloadingAnything()
    {
        var script = WriteFile("Package/Deploy-Application.ps1", "$appName = 'App'");

        var noToolkit = Assert.Throws<CommandExecutionException>(() => Run("PSADTtoIntunewin", "-Path", script));
        var noFile = Assert.Throws<CommandExecutionException>(() => Run("PSADTtoIntunewin", "-Path", Path.Combine(Folder, "none.ps1")));
        var noPath = Assert.Throws<UnsupportedCommandLineArgException>(() => Run("PSADTtoIntunewin"));

        Assert.StartsWith("Not a valid PSADT wrapper detected", noToolkit.Message);
        Assert.Equal($"File does not exist:{Path.Combine(Folder, "none.ps1")}", noFile.Message);
        Assert.Equal("-Path argument is missing", noPath.Message);
    }

    private string MakePackage(string fileName, string manifest)
    {
        var path = Path.Combine(Folder, fileName);
        using (var package = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            Add(package, "AppxManifest.xml", manifest);
            Add(package, "AppxBlockMap.xml", "<BlockMap />");
            Add(package, "[Content_Types].xml", "<Types />");
            Add(package, "VFS/ProgramFilesX64/App/app.exe", "MZ");
        }

        return path;
    }

    private static void Add(ZipArchive package, string name, string content)
    {
        using var writer = new StreamWriter(package.CreateEntry(name).Open());
        writer.Write(content);
    }
}
