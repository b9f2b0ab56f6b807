using SelraTix.AppDeployToolkit;
using SelraTix.AppDeployToolkit.Detection;
using Xunit;

namespace SelraTix.Tests.AppDeployToolkit;

public class PackageInfoSerializerTests
{
    [Fact]
    public void OneRuleOfEachDetectionTypeRoundTrips()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("pkginfo").FullName, "PackageInfo.json");
        var packageInfo = new PackageInfo
        {
            Description = "Sample",
            DetectionRules =
            [
                new MsiDetectionRule { ProductCode = "{11111111-2222-3333-4444-555555555555}", ShouldCheckVersion = true, Operator = "GreaterThanOrEqual", ProductVersion = "1.2.3" },
                new RegistryDetectionRule { KeyPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Sample", ValueName = "Version", DetectionMethod = "String", Operator = "Equal", Value = "1.2.3", Is32bit = true },
                new FileDetectionRule { Path = "C:\\Program Files\\Sample", FileOrFolder = "sample.exe", DetectionMethod = "Exists" },
                new ScriptDetectionRule { EnforceSignatureCheck = true, Is32bit = true }
            ]
        };

        PackageInfoSerializer.Serialize(file, packageInfo);
        var read = PackageInfoSerializer.Deserialize(file)!;
        Directory.Delete(Path.GetDirectoryName(file)!, true);

        Assert.Equal("Sample", read.Description);
        Assert.Collection(read.DetectionRules,
            rule => Assert.Equivalent(packageInfo.DetectionRules[0], Assert.IsType<MsiDetectionRule>(rule)),
            rule => Assert.Equivalent(packageInfo.DetectionRules[1], Assert.IsType<RegistryDetectionRule>(rule)),
            rule => Assert.Equivalent(packageInfo.DetectionRules[2], Assert.IsType<FileDetectionRule>(rule)),
            rule => Assert.True(Assert.IsType<ScriptDetectionRule>(rule).EnforceSignatureCheck));
    }
}
