using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using ProtoBuf;
using SelraTix.Licensing;
using SelraTix.Security.Cryptography.Xml;
using Xunit;

namespace SelraTix.Tests.Licensing;

public class LicensingTests : IDisposable
{
    private const string CertName = "MasterWrapper.Resources.SelraTix.cer";
    private readonly string _dir = Directory.CreateTempSubdirectory("lic").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    private static LicenseManager NewManager() => new LicenseManager("Master Wrapper", new Version(4, 2), CertName);

    private static License NewLicense() => new License
    {
        Type = LicenseTypes.Standard,
        Edition = LicenseEdition.Pro,
        Email = "user@example.com",
        Company = "Example",
        MajorVersion = 4,
        Products = { "Master Wrapper" }
    };

    /// <summary>A well-formed key: base64 of the licence XML with an enveloped signature made by the test's own key.</summary>
    internal static string SignWithOwnKey(License license, RSA key, Func<string, string> tamper = null)
    {
        var document = new XmlDocument { PreserveWhitespace = true };
        var xml = new StringBuilder();
        using (var writer = XmlWriter.Create(xml))
            new DataContractSerializer(typeof(License)).WriteObject(writer, license);
        document.LoadXml(xml.ToString());

        var signedXml = new SignedXml(document) { SigningKey = key };
        var reference = new Reference(string.Empty);
        reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
        signedXml.AddReference(reference);
        signedXml.ComputeSignature();
        document.DocumentElement!.AppendChild(document.ImportNode(signedXml.GetXml(), true));

        var text = document.OuterXml;
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(tamper?.Invoke(text) ?? text));
    }

    internal static X509Certificate2 OwnCertificate(RSA key) =>
        new CertificateRequest("CN=test", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));

    [Fact]
    public void EmptyKey_IsRefused_AndManagerStaysInvalid()
    {
        var manager = NewManager();
        var path = Path.Combine(_dir, "license.lic");

        Assert.Equal("Invalid license key", manager.Validate(string.Empty, "user@example.com").ValidationMsg);
        manager.ValidateAndCreateLicense(string.Empty, "user@example.com", path);

        Assert.Equal(LicenseStatus.INVALID, manager.LastValidationAttempt!.Status);
        Assert.False(manager.IsValid());
        Assert.False(File.Exists(path));
    }

    [Theory]
    [InlineData("MasterWrapper.Resources.SelraTix.cer")]
    [InlineData("SelraTix.Resources.SelraTix.cer")]
    [InlineData("SelraTix.Toolbox.Resources.SelraTix.cer")]
    public void KeySignedByAnotherKeyPair_IsRefused_AndManagerStaysInvalid(string certName)
    {
        using var rsa = RSA.Create(2048);
        var key = SignWithOwnKey(NewLicense(), rsa);
        using var ownCert = OwnCertificate(rsa);
        using var shipped = typeof(LicenseService).Assembly.GetManifestResourceStream(certName);
        Assert.NotNull(shipped);
        var shippedCert = new byte[shipped!.Length];
        shipped.ReadExactly(shippedCert);

        // The key is sound (its own certificate accepts it); only the shipped certificate refuses it.
        Assert.Equal("user@example.com", MpSingedXml.Verify<License>(key, ownCert.RawData)!.Email);
        Assert.Null(MpSingedXml.Verify<License>(key, shippedCert));

        var manager = new LicenseManager("Master Wrapper", new Version(4, 2), certName);
        var path = Path.Combine(_dir, "license.lic");
        manager.ValidateAndCreateLicense(key, "user@example.com", path);

        Assert.Equal(LicenseStatus.INVALID, manager.LastValidationAttempt!.Status);
        Assert.Equal("Invalid license key", manager.LastValidationAttempt.ValidationMsg);
        Assert.Null(manager.LastValidationAttempt.License);
        Assert.False(manager.IsValid());
        Assert.Null(manager.GetLicense());
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void TamperedKey_IsRefused_EvenByTheSignersCertificate()
    {
        using var rsa = RSA.Create(2048);
        using var ownCert = OwnCertificate(rsa);
        var key = SignWithOwnKey(NewLicense(), rsa, xml => xml.Replace("user@example.com", "other@example.com"));

        Assert.Null(MpSingedXml.Verify<License>(key, ownCert.RawData));
    }

    [Fact]
    public void ValidateFromFile_MissingFile_LeavesManagerInvalid()
    {
        var manager = NewManager();

        manager.ValidateFromFile(Path.Combine(_dir, "none.lic"));

        Assert.False(manager.IsValid());
        Assert.Null(manager.LastValidationAttempt);
    }

    [Fact]
    public void ValidateFromFile_CorruptFile_LeavesManagerInvalid()
    {
        var path = Path.Combine(_dir, "corrupt.lic");
        File.WriteAllBytes(path, new byte[] { 0x0A, 0xFF, 0x13, 0x37, 0x00, 0x42 });
        var manager = NewManager();

        manager.ValidateFromFile(path);

        Assert.False(manager.IsValid());
        Assert.Null(manager.GetLicense());
    }

    [Fact]
    public void ValidateFromFile_FileWithForeignSignedKey_LeavesManagerInvalid()
    {
        using var rsa = RSA.Create(2048);
        var path = Path.Combine(_dir, "license.lic");
        using (var file = File.Create(path))
            Serializer.Serialize(file, new LicenseFile { LicenseKey = SignWithOwnKey(NewLicense(), rsa), Email = "user@example.com" });
        var manager = NewManager();

        manager.ValidateFromFile(path);

        Assert.Equal(LicenseStatus.INVALID, manager.LastValidationAttempt!.Status);
        Assert.False(manager.IsValid());
    }

    // LicenseService runs these only after a key verifies against the shipped certificate, which no key
    // can, so the rules are checked on the validator classes themselves.
    private static LicenseValidationParams Params(string email, Version version) =>
        LicenseValidationParams.Create("key", email, "Master Wrapper", version, CertName);

    [Theory]
    [InlineData("other@example.com", "License does not belong to entered email address")]
    [InlineData("", "Email is required")]
    public void EmailValidator_RefusesWrongOrMissingEmail(string email, string message)
    {
        Assert.Equal(LicenseStatus.INVALID, new EmailValidator().Validate(NewLicense(), Params(email, new Version(4, 2)), out var msg));
        Assert.Equal(message, msg);
        Assert.Equal(LicenseStatus.VALID, new EmailValidator().Validate(NewLicense(), Params("USER@example.com", new Version(4, 2)), out _));
    }

    [Fact]
    public void TrialLicenseDateValidator_RefusesExpiredTrialOnly()
    {
        var trial = NewLicense();
        trial.Type = LicenseTypes.Trial;
        var standard = NewLicense();
        standard.ExpirationDate = trial.ExpirationDate = DateTime.Today.AddDays(-1);
        var validator = new TrialLicenseDateValidator();

        Assert.Equal(LicenseStatus.INVALID, validator.Validate(trial, Params("user@example.com", new Version(4, 2)), out var msg));
        Assert.Equal("License has expired", msg);
        Assert.Equal(LicenseStatus.VALID, validator.Validate(standard, Params("user@example.com", new Version(4, 2)), out _));
        trial.ExpirationDate = DateTime.Today;
        Assert.Equal(LicenseStatus.VALID, validator.Validate(trial, Params("user@example.com", new Version(4, 2)), out _));
    }

    [Fact]
    public void VersionValidator_RefusesLicenceOfOlderMajorVersion()
    {
        var license = NewLicense();
        license.MajorVersion = 3;
        var validator = new VersionValidator();

        Assert.Equal(LicenseStatus.INVALID, validator.Validate(license, Params("user@example.com", new Version(4, 2)), out var msg));
        Assert.Equal("Entered license does not belong to this version of software", msg);
        Assert.Equal(LicenseStatus.VALID, validator.Validate(license, Params("user@example.com", new Version(3, 9)), out _));
    }
}
