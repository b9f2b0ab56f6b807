using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using SelraTix.Database;
using Xunit;

namespace SelraTix.Tests.GalbeRio;

/// <summary>
/// Runs galberio's commands through Program.Main, as the console starts them, and reads what
/// they write.
/// </summary>
[Collection("MsiDatabase")]
public class GalbeRioCommandTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("galberio").FullName;
    private readonly string _startDirectory = Directory.GetCurrentDirectory();

    public void Dispose()
    {
        Directory.SetCurrentDirectory(_startDirectory);
        Directory.Delete(_dir, true);
    }

    private static (int ExitCode, string Out, string Error) Run(params string[] args)
    {
        TextWriter consoleOut = Console.Out;
        TextWriter consoleError = Console.Error;
        var outWriter = new StringWriter();
        var errorWriter = new StringWriter();
        Console.SetOut(outWriter);
        Console.SetError(errorWriter);
        try
        {
            int exitCode = SelraTix.GalbeRio.Exe.Program.Main(args);
            return (exitCode, outWriter.ToString(), errorWriter.ToString());
        }
        finally
        {
            Console.SetOut(consoleOut);
            Console.SetError(consoleError);
        }
    }

    private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    [Fact]
    public void HelpPrintsTheUsageOfEveryCommand()
    {
        var (exitCode, output, _) = Run("help");

        Assert.Equal(0, exitCode);
        Assert.Contains("Usage: galberio [command] [args] [options]", output);
        Assert.Contains("galberio activate [license-key] [--all-users]", output);
        Assert.Contains("galberio build [path-to-package-json]", output);
        Assert.Contains("--properties <$.propertyName=value> | optional", output);
    }

    [Fact]
    public void VersionPrintsTheFileVersionOfTheProgram()
    {
        var (exitCode, output, _) = Run("version");

        Assert.Equal(0, exitCode);
        Assert.EndsWith(FileVersionInfo.GetVersionInfo(typeof(SelraTix.GalbeRio.Exe.Program).Assembly.Location).FileVersion, output.Trim());
    }

    /// <summary>
    /// A well-formed key signed by a key of its own: the check refuses it and stores nothing.
    /// </summary>
    [Fact]
    public void ActivateRefusesAKeyNotSignedForTheProgram()
    {
        using RSA rsa = RSA.Create(2048);
        string header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"RS256\",\"typ\":\"JWT\"}"));
        string payload = Base64Url(Encoding.UTF8.GetBytes($"{{\"e\":\"a@example.com\",\"o\":\"Org\",\"t\":\"P\",\"exp\":{DateTimeOffset.UtcNow.AddYears(1).ToUnixTimeSeconds()}}}"));
        string signature = Base64Url(rsa.SignData(Encoding.ASCII.GetBytes(header + "." + payload), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        string allUsersLicense = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location)!, "license.txt");

        var (exitCode, _, error) = Run("activate", payload + "." + signature, "--all-users");

        Assert.Equal(1, exitCode);
        Assert.Contains("galberio: error: Invalid license.", error);
        Assert.False(File.Exists(allUsersLicense));
    }

    [Fact]
    public void BuildWithoutPathAsksForIt()
    {
        var (exitCode, _, error) = Run("build");

        Assert.Equal(1, exitCode);
        Assert.Contains("path-to-package-json argument is missing. See \"galberio help\".", error);
    }

    [Fact]
    public void BuildOfAMissingFileFailsWithTheReadError()
    {
        string missing = System.IO.Path.Combine(_dir, "missing.json");

        var (exitCode, _, error) = Run("build", missing);

        Assert.Equal(1, exitCode);
        Assert.Contains($"galberio: error: Could not find file '{missing}'.", error);
    }

    /// <summary>
    /// Without a license the build runs; sources are read from the working directory and the
    /// version comes from --properties.
    /// </summary>
    [Fact]
    public void BuildWritesTheMsiThePackageAsksFor()
    {
        string sources = Directory.CreateDirectory(System.IO.Path.Combine(_dir, "src")).FullName;
        File.WriteAllText(System.IO.Path.Combine(sources, "app.exe"), "MZ app");
        File.WriteAllText(System.IO.Path.Combine(sources, "readme.txt"), "Read me");
        string packagePath = System.IO.Path.Combine(_dir, "package.json");
        File.WriteAllText(packagePath, """
            {
              "outputTypes": [ "msi" ],
              "packageName": "Sample App",
              "publisher": "Sample Corp",
              "version": "1.0.0",
              "platform": "x64",
              "outputDirectory": "../out",
              "fileSystemEntries": [
                { "sourcePath": "app.exe", "targetPath": "C:\\Program Files\\Sample App\\app.exe" },
                { "sourcePath": "readme.txt", "targetPath": "C:\\Program Files\\Sample App\\readme.txt" }
              ],
              "registries": [ { "key": "HKEY_LOCAL_MACHINE\\SOFTWARE\\Sample", "name": "Home", "value": "C:\\Sample" } ],
              "shortcuts": [ { "name": "Sample App", "target": "C:\\Program Files\\Sample App\\app.exe" } ],
              "msi": {
                "upgradeCode": "{6F2C1B7A-0A3E-4C55-9C11-2B9D1E0F4A77}",
                "properties": [ { "name": "SAMPLEPROP", "value": "sample value" } ]
              }
            }
            """);

        var (exitCode, output, error) = Run("build", packagePath, "--working-dir", sources, "--properties", "$.version=2.0.0");

        Assert.True(exitCode == 0, error);
        Assert.Contains("Status: SUCCESS", output);
        MsiDatabaseManager.OpenDatabase(System.IO.Path.Combine(_dir, "out", "Sample App 2.0.0.msi"));
        try
        {
            Assert.Equal("2.0.0", MsiDatabaseUtils.GetProperty("ProductVersion"));
            Assert.Equal("sample value", MsiDatabaseUtils.GetProperty("SAMPLEPROP"));
            Assert.Equal(new[] { "app.exe", "readme.txt" }, MsiDatabaseManager.GetDatabase().FindTable("File").Rows.Select(row => row["File"].ValueAsString()).Order());
        }
        finally
        {
            MsiDatabaseManager.CloseDatabase();
        }
    }
}
