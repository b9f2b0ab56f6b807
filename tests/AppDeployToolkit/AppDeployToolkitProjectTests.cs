using SelraTix.AppDeployToolkit;
using SelraTix.AppDeployToolkit.Detection;
using Xunit;

namespace SelraTix.Tests.AppDeployToolkit;

public class AppDeployToolkitProjectTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("psadt").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// A new project made from the toolkit template beside the program and saved to a folder of
    /// its own.
    /// </summary>
    private string NewProject(IAdtFilesAndFolders filesAndFolders)
    {
        var path = Path.Combine(_dir, "project");
        AppDeployToolkitProject.New(filesAndFolders.DefaultToolkitDirectory).Save(path);
        return path;
    }

    [Theory]
    [InlineData(typeof(AdtV3FilesAndFolders), AdtVersion.V3, "Execute-MSI -Action 'Install' -Path 'sample.msi'")]
    [InlineData(typeof(AdtV4FilesAndFolders), AdtVersion.V4, "Start-ADTMsiProcess -Action 'Install' -FilePath 'sample.msi'")]
    public void SessionVariableAndInstallCommandAreSavedAndReopened(Type filesAndFoldersType, AdtVersion version, string installCommand)
    {
        var path = NewProject((IAdtFilesAndFolders)Activator.CreateInstance(filesAndFoldersType)!);

        var project = AppDeployToolkitProject.Open(path);
        Assert.Equal(version, project.MajorVersion);
        project.DeployApplicationPs1File.SessionVariables!.AppName = "Sample App";
        project.DeployApplicationPs1File.Install!.Script = installCommand;
        project.Save();

        var reopened = AppDeployToolkitProject.Open(path);
        Assert.Equal("Sample App", reopened.DeployApplicationPs1File.SessionVariables!.AppName);
        Assert.Equal(installCommand, reopened.DeployApplicationPs1File.Install!.Script!.Trim());
        Assert.True(reopened.DeployApplicationPs1File.PostInstall!.IsMatch);
    }

    [Fact]
    public void ScriptWithSyntaxErrorsIsNotSaved()
    {
        var path = NewProject(new AdtV4FilesAndFolders());
        var scriptFile = Path.Combine(path, "Invoke-AppDeployToolkit.ps1");
        var before = File.ReadAllText(scriptFile);

        var project = AppDeployToolkitProject.Open(path);
        project.DeployApplicationPs1File.Install!.Script = "if ($true) {";

        Assert.Throws<InvalidPowerShellSyntaxException>(() => project.Save());
        Assert.Equal(before, File.ReadAllText(scriptFile));
    }

    [Fact]
    public void UpgradeTakesTheTemplatesToolkitVersionAndFiles()
    {
        var path = NewProject(new AdtV4FilesAndFolders());
        File.WriteAllText(Path.Combine(path, "PSAppDeployToolkit", "PSAppDeployToolkit.psd1"), "@{ ModuleVersion = '4.0.5' }");
        File.Delete(Path.Combine(path, "Invoke-AppDeployToolkit.exe"));

        var project = AppDeployToolkitProject.Open(path);
        Assert.Equal(new Version(4, 0, 5), project.Version);
        project.Upgrade();
        project.Save();

        Assert.Equal(new Version(4, 1, 8), AppDeployToolkitProject.Open(path).Version);
        Assert.True(File.Exists(Path.Combine(path, "Invoke-AppDeployToolkit.exe")));
    }

    [Fact]
    public void DetectionScriptIsKeptInItsSupportFileAndReadBackIntoTheRule()
    {
        var path = NewProject(new AdtV3FilesAndFolders());
        var project = AppDeployToolkitProject.Open(path);
        project.PackageInfo!.Description = "Sample";
        project.PackageInfo.DetectionRules = [new ScriptDetectionRule { DetectionScript = "Test-Path 'C:\\Sample'", EnforceSignatureCheck = true }];
        project.Save();

        Assert.True(File.Exists(Path.Combine(path, "SupportFiles", "AppDetectionScript.ps1")));
        var rule = Assert.IsType<ScriptDetectionRule>(Assert.Single(AppDeployToolkitProject.Open(path).PackageInfo!.DetectionRules));
        Assert.Equal("Test-Path 'C:\\Sample'", rule.DetectionScript);
        Assert.True(rule.EnforceSignatureCheck);
    }
}
