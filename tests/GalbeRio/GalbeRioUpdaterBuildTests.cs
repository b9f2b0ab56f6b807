using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SelraTix.Commons;
using SelraTix.Database;
using Xunit;

namespace SelraTix.Tests.GalbeRio;

/// <summary>
/// Builds packages with an updater and with an install dialog through galberio's Program.Main, which embeds
/// what its own build put beside it in "Updater\" and "EmbeddedUI\", and reads the MSI back; and one signed
/// with a test certificate.
/// </summary>
[Collection("MsiDatabase")]
public class GalbeRioUpdaterBuildTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("galberio-updater").FullName;
    private readonly string _startDirectory = Directory.GetCurrentDirectory();

    /// <summary>
    /// The build's --working-dir made the test folder the current one.
    /// </summary>
    public void Dispose()
    {
        Directory.SetCurrentDirectory(_startDirectory);
        Directory.Delete(_dir, true);
    }

    private string Msi => System.IO.Path.Combine(_dir, "out", "Sample App 1.0.0.msi");

    private static List<MsiDataRow> Rows(string table) => MsiDatabaseManager.GetDatabase().FindTable(table).Rows.ToList();

    private static (int ExitCode, string Out) Run(params string[] args)
    {
        TextWriter consoleOut = Console.Out;
        TextWriter consoleError = Console.Error;
        var outWriter = new StringWriter();
        Console.SetOut(outWriter);
        Console.SetError(outWriter);
        try
        {
            return (SelraTix.GalbeRio.Exe.Program.Main(args), outWriter.ToString());
        }
        finally
        {
            Console.SetOut(consoleOut);
            Console.SetError(consoleError);
        }
    }

    /// <summary>
    /// One app file, an icon, and the given top-level and "msi" sections.
    /// </summary>
    private string WritePackage(string topLevel, string msi)
    {
        File.WriteAllText(System.IO.Path.Combine(_dir, "app.exe"), "MZ app");
        // A one-image .ico: header, one 16-byte entry, then the image data.
        byte[] image = new byte[8];
        File.WriteAllBytes(System.IO.Path.Combine(_dir, "app.ico"), new byte[] { 0, 0, 1, 0, 1, 0, 1, 1, 0, 0, 1, 0, 32, 0, 8, 0, 0, 0, 22, 0, 0, 0 }.Concat(image).ToArray());
        string path = System.IO.Path.Combine(_dir, "package.json");
        File.WriteAllText(path, $$"""
            {
              "outputTypes": [ "msi" ],
              "packageName": "Sample App",
              "publisher": "Sample Corp",
              "version": "1.0.0",
              "platform": "x64",
              "outputDirectory": "out",
              "icon": "app.ico",
              "installDir": "C:\\Program Files\\Sample App",
              {{topLevel}}
              "fileSystemEntries": [ { "sourcePath": "app.exe", "targetPath": "C:\\Program Files\\Sample App\\app.exe" } ],
              "msi": {
                {{msi}}
                "upgradeCode": "{6F2C1B7A-0A3E-4C55-9C11-2B9D1E0F4A77}"
              }
            }
            """);
        return path;
    }

    /// <summary>
    /// The updater needs a signed package: a certificate made for the run, with its key in the personal store
    /// and trusted while the test runs. Signing runs signtool (Windows), so the files' signing is excluded and
    /// the build stops at signing the package it has written.
    /// </summary>
    [Fact]
    public void UpdaterPackageHoldsTheUpdaterFilesItsIniAndItsService()
    {
        using RSA key = RSA.Create(2048);
        var request = new CertificateRequest("CN=Sample Corp", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using X509Certificate2 created = request.CreateSelfSigned(DateTimeOffset.Now.AddMinutes(-5), DateTimeOffset.Now.AddHours(1));
        using X509Certificate2 certificate = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.Exportable);
        using var personal = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        using var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        personal.Open(OpenFlags.ReadWrite);
        root.Open(OpenFlags.ReadWrite);
        personal.Add(certificate);
        root.Add(certificate);
        int exitCode;
        string output;
        try
        {
            string package = WritePackage($$"""
                "digitalSignature": { "signWith": "Thumbprint", "thumbprint": "{{certificate.Thumbprint}}", "exclusions": [ ".*" ] },
                """, """
            "updater": {
              "serviceName": "SampleAppUpdater",
              "serviceDisplayName": "Sample App Updater",
              "latestVersionDescriptor": {
                "url": "https://updates.invalid/sample/version",
                "versionMatcher": "(?<=version=)[\\d.]+",
                "installerUrlMatcher": "(?<=installer=)\\S+",
                "checkSumMatcher": "(?<=sha256=)[0-9A-Fa-f]{64}"
              },
              "scheduling": { "enabled": true, "interval": 86400000 },
              "notifications": { "enabled": false }
            },
            """);

            (exitCode, output) = Run("build", package, "--working-dir", _dir);
        }
        finally
        {
            personal.Remove(certificate);
            root.Remove(certificate);
        }

        Assert.Equal(1, exitCode);
        Assert.Contains("'signtool.exe'", output);
        MsiDatabaseManager.OpenDatabase(Msi);
        try
        {
            string[] updaterFiles = Directory.GetFiles(System.IO.Path.Combine(AppContext.BaseDirectory, "Updater")).Select(System.IO.Path.GetFileName)
                .Concat(new[] { "SelraTix.Updater.ini", "AppLogo.ico" }).Order().ToArray();
            HashSet<string> updaterComponents = Rows("Component").Where(row => row["Directory_"].ValueAsString() == "Updater_dir").Select(row => row["Component"].ValueAsString()).ToHashSet();
            List<MsiDataRow> files = Rows("File").Where(row => updaterComponents.Contains(row["Component_"].ValueAsString())).ToList();
            Assert.Equal(updaterFiles, files.Select(row => row["FileName"].ValueAsString().Split('|').Last()).Order());
            // A plain install takes the updater's feature: its Level is within INSTALLLEVEL.
            Assert.All(files, file => Assert.Equal("Updater", Rows("FeatureComponents").Single(row => row["Component_"].ValueAsString() == file["Component_"].ValueAsString())["Feature_"].ValueAsString()));
            Assert.InRange(Rows("Feature").Single(row => row["Feature"].ValueAsString() == "Updater")["Level"].Value.ToInt(), 1, MsiDatabaseUtils.GetProperty("INSTALLLEVEL").ToInt());
            Assert.Contains("SelraTix.Updater.exe", updaterFiles);
            Assert.Contains("SelraTix.Updater.UI.exe", updaterFiles);

            Assert.Equal(new[] { "Updater_dir" }, Rows("IniFile").Select(row => row["DirProperty"].ValueAsString()).Distinct());
            Assert.All(Rows("IniFile"), row => Assert.EndsWith("|SelraTix.Updater.ini", row["FileName"].ValueAsString()));
            string IniValue(string section, string key) => Rows("IniFile").Single(row => row["Section"].ValueAsString() == section && row["Key"].ValueAsString() == key)["Value"].ValueAsString();
            Assert.Equal("SampleAppUpdater", IniValue("App", "Id"));
            Assert.Equal("https://updates.invalid/sample/version", IniValue("LatestVersionDescriptor", "Url"));
            Assert.Equal("[UPDATE_SCHEDULING_ENABLED]", IniValue("Scheduling", "Enabled"));
            Assert.Equal("true", MsiDatabaseUtils.GetProperty("UPDATE_SCHEDULING_ENABLED"));
            Assert.Equal("false", MsiDatabaseUtils.GetProperty("UPDATE_NOTIFICATIONS_ENABLED"));

            MsiDataRow service = Assert.Single(Rows("ServiceInstall"));
            Assert.Equal("SampleAppUpdater", service["Name"].ValueAsString());
            Assert.Equal("Sample App Updater", service["DisplayName"].ValueAsString());
            Assert.Equal("LocalSystem", service["StartName"].ValueAsString());
            // Auto start, own process: the service runs SelraTix.Updater.exe, its component's key file.
            Assert.Equal(2, service["StartType"].Value.ToInt());
            Assert.Equal(16, service["ServiceType"].Value.ToInt());
            Assert.Equal("SelraTix.Updater.exe", files.Single(row => row["Component_"].ValueAsString() == service["Component_"].ValueAsString())["File"].ValueAsString());
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }
    }

    /// <summary>
    /// The certificate is made in the output folder, which the build empties first; signing the app then
    /// needs signtool (Windows).
    /// </summary>
    [Fact]
    public void TestCertificatePackageMakesItsCertificateAndStopsAtSigntool()
    {
        string package = WritePackage("""
            "digitalSignature": { "signWith": "GenerateTestCertificate" },
            """, string.Empty);

        var (exitCode, output) = Run("build", package, "--working-dir", _dir);

        Assert.Equal(1, exitCode);
        Assert.Contains("'signtool.exe'", output);
        Assert.True(File.Exists(System.IO.Path.Combine(_dir, "out", "Self-signed certificate (for testing only).pfx")), output);
    }

    [Fact]
    public void InstallDialogPackageEmbedsTheEmbeddedUIAndItsProperties()
    {
        string package = WritePackage(string.Empty, """
            "installDialog": { "packageDescription": "A sample app.", "primaryAccent": "#B2DB9F", "publisherUrl": "https://example.com/sample" },
            """);

        var (exitCode, output) = Run("build", package, "--working-dir", _dir);

        Assert.True(exitCode == 0, output);
        MsiDatabaseManager.OpenDatabase(Msi);
        try
        {
            List<MsiDataRow> embeddedUI = Rows("MsiEmbeddedUI");
            Assert.Equal(new[] { "SelraTix.Msi.EmbeddedUI.dll", "SelraTix.Msi.UI.dll" }, embeddedUI.Select(row => row["FileName"].ValueAsString()).Order());
            Assert.Equal(new[] { "SelraTix.Msi.EmbeddedUI", "SelraTix.Msi.UI" }, embeddedUI.Select(row => row["MsiEmbeddedUI"].ValueAsString()).Order());
            Assert.All(embeddedUI, row => Assert.Equal(0, row["Attributes"].Value.ToInt()));
            Assert.Equal("A sample app.", MsiDatabaseUtils.GetProperty("MpDescription"));
            Assert.Equal("#B2DB9F", MsiDatabaseUtils.GetProperty("MpPrimaryAccent"));
            Assert.Equal("https://example.com/sample", MsiDatabaseUtils.GetProperty("MpPublisherUrl"));
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }
    }
}
