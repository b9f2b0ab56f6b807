using System.Security.Cryptography;
using BriroVex;
using BriroVexCL;
using ProtoBuf;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Tests.Licensing;

namespace SelraTix.Tests.Mrp;

/// <summary>
/// Runs mrp's commands as Main wires them (Program.Init, then the executor) in a folder made for the test, with
/// the user's application data folder (XDG_CONFIG_HOME) inside it.
/// </summary>
public abstract class MrpTestBase : IDisposable
{
    private readonly string _previousConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    protected MrpTestBase()
    {
        Folder = Directory.CreateTempSubdirectory("mrp-tests-").FullName;
        AppData = Path.Combine(Folder, "appdata");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
        Program.Init();
    }

    protected string Folder { get; }

    protected string AppData { get; }

    /// <summary>
    /// Runs the command and returns what it printed.
    /// </summary>
    protected static string Run(params string[] args)
    {
        var previous = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            new CommandLineExecutor().Execute(args);
        }
        finally
        {
            Console.SetOut(previous);
        }

        return output.ToString();
    }

    /// <summary>
    /// A licence for the user's email of mrp's major version, for one product or (Pro) two.
    /// </summary>
    protected static License NewLicense(bool pro) => new License
    {
        Type = LicenseTypes.Standard,
        Email = "user@example.com",
        MajorVersion = typeof(Program).Assembly.GetName().Version.Major,
        Products = pro ? new List<string> { "BriroVex", "SelraTix" } : new List<string> { "BriroVex" }
    };

    /// <summary>
    /// Signs the licence with a key made here, writes it to mrp's licence file, lets the registered licence manager
    /// check keys against this key's certificate (until Dispose) and runs mrp's start-up validation of the file.
    /// </summary>
    protected static void UseLicense(License license)
    {
        using var rsa = RSA.Create(2048);
        using var certificate = LicensingTests.OwnCertificate(rsa);
        var path = DependencyManager.Find<MrpFilesAndDirectories>().LicenseFilePath;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (var file = File.Create(path))
        {
            Serializer.Serialize(file, new LicenseFile { LicenseKey = LicensingTests.SignWithOwnKey(license, rsa), Email = license.Email });
        }

        DependencyManager.Find<LicenseManager>().UseCertificate(certificate.RawData);
        Program.ValidateLicense();
    }

    protected string WriteFile(string relativePath, string content)
    {
        var path = Path.Combine(Folder, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, content);
        return path;
    }

    public void Dispose()
    {
        DependencyManager.Find<LicenseManager>().UseCertificate(null);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _previousConfigHome);
        Directory.Delete(Folder, true);
    }
}
