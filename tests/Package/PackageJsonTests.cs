using SelraTix.Package;
using SelraTix.Package.Defaults;
using SelraTix.Package.Serialization;
using SelraTix.Package.Validation;
using Xunit;

namespace SelraTix.Tests.Package;

public class PackageJsonTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("pkgjson").FullName;
    private readonly PackageJsonSerializer _serializer = new();

    public void Dispose() => Directory.Delete(_dir, true);

    private string PackageJson(string extraTopLevel = "")
    {
        var source = Path.Combine(_dir, "readme.txt");
        File.WriteAllText(source, "hello");
        return $$"""
            {
              "outputTypes": [ "msi" ],
              "packageName": "Sample App",
              "publisher": "Sample Corp",
              "version": "1.2.3",
              {{extraTopLevel}}
              "fileSystemEntries": [
                { "sourcePath": {{System.Text.Json.JsonSerializer.Serialize(source)}}, "targetPath": "C:\\Program Files\\Sample App\\readme.txt" }
              ],
              "registries": [
                { "key": "HKEY_LOCAL_MACHINE\\SOFTWARE\\Sample", "name": "Size", "type": "DWord", "value": "0000001A" },
                { "key": "HKEY_LOCAL_MACHINE\\SOFTWARE\\Sample", "name": "Home", "value": "C:\\Sample" }
              ],
              "environmentVariables": [ { "name": "SAMPLE_HOME", "value": "[INSTALLDIR]" } ]
            }
            """;
    }

    private List<PackageValidationResult> Errors(SelraTix.Package.Package package) =>
        new PackageValidator().Validate(package).Where(r => r.Severity == Severity.ERROR).ToList();

    [Fact]
    public void PackageIsReadDefaultedValidatedAndWrittenBackEqual()
    {
        var package = _serializer.Deserialize<SelraTix.Package.Package>(PackageJson());
        new PackageDefaultValueApplier().Apply(package);

        Assert.Empty(Errors(package));
        var written = _serializer.Serialize(package);
        var reread = _serializer.Deserialize<SelraTix.Package.Package>(written);

        Assert.Equal(written, _serializer.Serialize(reread));
        Assert.Equal(26, reread.Registries![0].Value);
        Assert.Equal(RegistryType.String, reread.Registries[1].Type);
        Assert.Equal(MsiEnvVarType.System, reread.EnvironmentVariables![0].Msi!.Type);
        Assert.Equal(CompressionLevel.Normal, reread.CompressionLevel);
        Assert.Equal("Sample App 1.2.3", reread.OutputFileName);
    }

    [Fact]
    public void NameSetOnlyInTheSelectedOutputsSectionIsEnough()
    {
        var package = _serializer.Deserialize<SelraTix.Package.Package>(PackageJson().Replace("\"packageName\": \"Sample App\",", "\"msi\": { \"packageName\": \"Sample App\", \"upgradeCode\": \"{6F2C1B7A-0A3E-4C55-9C11-2B9D1E0F4A77}\" },"));

        Assert.Empty(Errors(package));
    }

    [Fact]
    public void EachPackageGetsTheStartMenuFolderForItsOwnShortcuts()
    {
        const string shortcut = "{ \"target\": \"[INSTALLDIR]readme.txt\" }";
        var two = _serializer.Deserialize<SelraTix.Package.Package>(PackageJson($"\"shortcuts\": [ {shortcut}, {shortcut} ],"));
        var one = _serializer.Deserialize<SelraTix.Package.Package>(PackageJson($"\"shortcuts\": [ {shortcut} ],"));
        new PackageDefaultValueApplier().Apply(two);
        new PackageDefaultValueApplier().Apply(one);

        var startMenu = Environment.ExpandEnvironmentVariables("%PROGRAMDATA%\\Microsoft\\Windows\\Start Menu\\Programs\\");
        Assert.Equal(Path.Combine(startMenu, "Sample App"), two.Shortcuts![1].Location);
        Assert.Equal(startMenu, one.Shortcuts![0].Location);
    }

    [Fact]
    public void EmptyPackageNameGetsTheRequiredError()
    {
        var package = _serializer.Deserialize<SelraTix.Package.Package>(PackageJson().Replace("\"Sample App\"", "\"\""));

        var error = Assert.Single(Errors(package));
        Assert.Equal("$.packageName", error.XPath);
        Assert.Equal("Value is required.", error.Message);
    }

    [Fact]
    public void ErrorInListItemIsReportedAtItsIndexedPath()
    {
        var package = _serializer.Deserialize<SelraTix.Package.Package>(PackageJson().Replace("HKEY_LOCAL_MACHINE\\\\SOFTWARE\\\\Sample\", \"name\": \"Home", "HKLM\\\\SOFTWARE\\\\Sample\", \"name\": \"Home"));

        var error = Assert.Single(Errors(package));
        Assert.Equal("$.registries.1.key", error.XPath);
        Assert.Equal("Invalid registry key - \"HKLM\\SOFTWARE\\Sample\".", error.Message);
    }

    [Fact]
    public void ShortcutTargetWithAnIllegalCharacterIsReportedInvalid()
    {
        var package = _serializer.Deserialize<SelraTix.Package.Package>(PackageJson("\"shortcuts\": [ { \"target\": \"[INSTALLDIR]read\\u0000me.txt\" } ],"));

        var error = Assert.Single(Errors(package));
        Assert.Equal("$.shortcuts.0.target", error.XPath);
        Assert.StartsWith("Invalid file path syntax", error.Message);
    }

    [Fact]
    public void UnknownFieldIsReportedAtItsOwnPath()
    {
        var package = _serializer.Deserialize<SelraTix.Package.Package>(PackageJson("\"colour\": \"blue\","));

        var error = Assert.Single(Errors(package));
        Assert.Equal("$.colour", error.XPath);
        Assert.Equal("Unrecognized property.", error.Message);
    }

    [Fact]
    public void EnumValuesAreReadIgnoringCaseAndUnknownOnesAreReported()
    {
        var package = _serializer.Deserialize<SelraTix.Package.Package>(PackageJson().Replace("[ \"msi\" ]", "[ \"MSI\", \"exe\" ]"));

        Assert.Equal(OutputType.Msi, package.OutputTypes![0]);
        var error = Assert.Single(Errors(package));
        Assert.Equal("$.outputTypes.1", error.XPath);
        Assert.Equal("Invalid field value - \"exe\". Valid values are - \"msi\", \"msix\".", error.Message);
    }

    [Fact]
    public void SignWithChoosesTheSignatureTypeAndAnUnknownMethodIsReported()
    {
        var thumbprint = _serializer.Deserialize<SelraTix.Package.Package>(PackageJson("\"digitalSignature\": { \"signWith\": \"Thumbprint\", \"thumbprint\": \"\" },"));
        var unknown = _serializer.Deserialize<SelraTix.Package.Package>(PackageJson("\"digitalSignature\": { \"signWith\": \"Smartcard\" },"));

        Assert.IsType<ThumbprintSignature>(thumbprint.DigitalSignature);
        var error = Assert.Single(Errors(unknown));
        Assert.Equal("$.digitalSignature.signWith", error.XPath);
        Assert.StartsWith("Invalid field value - \"Smartcard\".", error.Message);
    }
}
