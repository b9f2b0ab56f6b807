using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using SelraTix.Intune;
using Xunit;

namespace SelraTix.Tests.Intune;

public class IntunewinFileTests
{
    /// <summary>
    /// Builds an .intunewin as the prep tool lays it out: the content folder zipped, encrypted with AES (CBC) behind
    /// a 32-byte HMAC and the 16-byte IV, stored as IntuneWinPackage/Contents/IntunePackage.intunewin beside
    /// IntuneWinPackage/Metadata/Detection.xml that carries the key and IV in Base64.
    /// </summary>
    private static string BuildIntunewin(string directory, Dictionary<string, string> files, bool withKey = true)
    {
        var content = new MemoryStream();
        using (var zip = new ZipArchive(content, ZipArchiveMode.Create, leaveOpen: true))
        {
            foreach (var (name, text) in files)
            {
                using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                writer.Write(text);
            }
        }

        using var aes = Aes.Create();
        var encrypted = new MemoryStream();
        encrypted.Write(new byte[32]);
        encrypted.Write(aes.IV);
        encrypted.Write(aes.EncryptCbc(content.ToArray(), aes.IV, PaddingMode.PKCS7));

        var key = withKey ? $"<EncryptionKey>{Convert.ToBase64String(aes.Key)}</EncryptionKey>" : "";
        var detection =
            "<ApplicationInfo><Name>setup.exe</Name>" +
            $"<UnencryptedContentSize>{content.Length}</UnencryptedContentSize>" +
            "<FileName>IntunePackage.intunewin</FileName><SetupFile>setup.exe</SetupFile>" +
            $"<EncryptionInfo>{key}<MacKey>{Convert.ToBase64String(new byte[32])}</MacKey>" +
            $"<InitializationVector>{Convert.ToBase64String(aes.IV)}</InitializationVector>" +
            "<ProfileIdentifier>ProfileVersion1</ProfileIdentifier><FileDigestAlgorithm>SHA256</FileDigestAlgorithm>" +
            "</EncryptionInfo></ApplicationInfo>";

        var path = Path.Combine(directory, "App.intunewin");
        using (var package = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            using (var stream = package.CreateEntry("IntuneWinPackage/Contents/IntunePackage.intunewin", CompressionLevel.NoCompression).Open())
            {
                stream.Write(encrypted.ToArray());
            }

            using var writer = new StreamWriter(package.CreateEntry("IntuneWinPackage/Metadata/Detection.xml").Open(), Encoding.UTF8);
            writer.Write(detection);
        }

        return path;
    }

    [Fact]
    public void OpensDecryptsAndExtractsTheContentIntoAFreshFolderEachTime()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        var path = BuildIntunewin(directory, new() { ["setup.exe"] = "installer", ["Files/readme.txt"] = "read me" });

        var file = IntunewinFile.Open(path);
        Assert.Equal("setup.exe", file.DetectionFile.SetupFile);
        Assert.Equal(Path.Combine(directory, "App_wkdir"), file.WorkingDir);

        var target = file.Extract();
        Assert.Equal(Path.Combine(directory, "App"), target);
        Assert.Equal("installer", File.ReadAllText(Path.Combine(target, "setup.exe")));
        Assert.Equal("read me", File.ReadAllText(Path.Combine(target, "Files", "readme.txt")));

        // An existing folder is never overwritten.
        Assert.Equal(Path.Combine(directory, "App (2)"), file.Extract());

        file.Cleanup();
        Assert.False(Directory.Exists(file.WorkingDir));
    }

    [Fact]
    public void RefusesToDecodeWhenDetectionXmlHoldsNoKey()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        var file = IntunewinFile.Open(BuildIntunewin(directory, new() { ["setup.exe"] = "installer" }, withKey: false));

        var error = Assert.Throws<IntunewinProcessingException>(() => file.Decode());
        Assert.Equal("Encryption key is missing in Detection.xml file.", error.Message);
        Assert.False(Directory.Exists(file.WorkingDir));
    }
}
