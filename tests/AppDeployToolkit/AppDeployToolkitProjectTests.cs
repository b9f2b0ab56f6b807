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

    [Theory]
    [InlineData(typeof(AdtV3FilesAndFolders))]
    [InlineData(typeof(AdtV4FilesAndFolders))]
    public void SwitchingTheForcedCountdownKeepsTheCountdown(Type filesAndFoldersType)
    {
        var project = AppDeployToolkitProject.Open(NewProject((IAdtFilesAndFolders)Activator.CreateInstance(filesAndFoldersType)!));
        var welcome = project.DeployApplicationPs1File.PreInstall!.ShowInstallWelcomeCommand;
        welcome.ShowInstallationWelcome = true;
        welcome.CountdownTime = 60;

        welcome.IsForceCountdownTime = true;
        Assert.Equal(60, welcome.CountdownTime);
        welcome.IsForceCountdownTime = false;
        Assert.Equal(60, welcome.CountdownTime);
    }

    [Fact]
    public void ConfigValueWithApostrophesIsSavedAndReopened()
    {
        var path = NewProject(new AdtV4FilesAndFolders());
        var project = AppDeployToolkitProject.Open(path);
        ((SelraTix.AppDeployToolkit.V4.IAdtConfig)project.Config).Toolkit_CompanyName = "O'Brien's";
        project.Save();

        Assert.Equal("O'Brien's", ((SelraTix.AppDeployToolkit.V4.IAdtConfig)AppDeployToolkitProject.Open(path).Config).Toolkit_CompanyName);
    }

    [Fact]
    public void ProcessesToCloseOnSeparateLinesAreAllRead()
    {
        var project = AppDeployToolkitProject.Open(NewProject(new AdtV4FilesAndFolders()));
        var session = (SelraTix.AppDeployToolkit.V41.IAdtSessionVariables)project.DeployApplicationPs1File.SessionVariables!;
        session.AppProcessesToCloseAsString = string.Join(Environment.NewLine, "@(", "    'excel'", "    @{ Name = 'winword'; Description = 'Word' }", ")");

        Assert.Equal(["excel", "winword"], session.AppProcessesToClose.Select(p => p.Name));
    }

    [Fact]
    public void DetectionKeyIsWrittenAfterAMarkerFollowedOnlyByBlankLines()
    {
        var path = NewProject(new AdtV4FilesAndFolders());
        var scriptFile = Path.Combine(path, "Invoke-AppDeployToolkit.ps1");
        var postInstall = "$adtSession.InstallPhase = \"Post-$($adtSession.DeploymentType)\"";
        var script = File.ReadAllText(scriptFile);
        var at = script.IndexOf(postInstall) + postInstall.Length;
        File.WriteAllText(scriptFile, script.Insert(at, Environment.NewLine + Environment.NewLine + "    ## Master Wrapper detection" + Environment.NewLine));

        var project = AppDeployToolkitProject.Open(path);
        project.DeployApplicationPs1File.PostInstall!.AppDetectionCommand!.DetectionKey = "SampleApp";
        project.Save();

        Assert.Equal("SampleApp", AppDeployToolkitProject.Open(path).DeployApplicationPs1File.PostInstall!.AppDetectionCommand!.DetectionKey);
    }

    [Fact]
    public void RemovingACommandKeepsTheBraceThatClosesItsBlock()
    {
        var path = NewProject(new AdtV4FilesAndFolders());
        var scriptFile = Path.Combine(path, "Invoke-AppDeployToolkit.ps1");
        var script = File.ReadAllText(scriptFile);
        var at = script.IndexOf("Show-ADTInstallationProgress");
        File.WriteAllText(scriptFile, script.Remove(at, "Show-ADTInstallationProgress".Length).Insert(at, "if ($true) { Show-ADTInstallationProgress }"));

        var project = AppDeployToolkitProject.Open(path);
        project.DeployApplicationPs1File.PreInstall!.ShowInstallProgressCommand.ShowInstallationProgress = false;
        project.Save();

        Assert.Contains("if ($true) { }", File.ReadAllText(scriptFile));
    }

    [Fact]
    public void V3FilterValueWithACommaIsReadWhole()
    {
        var root = Ps1FileFragmentBuilder.Default.Build(string.Join(Environment.NewLine,
            "#region Remove Sample",
            "$filterApplication = @(, @(\"Publisher\", \"Sample, Inc.\", \"Contains\"))",
            "Remove-MSIApplications -Name 'Sample*' -FilterApplication $filterApplication",
            "#endregion"));

        var filter = Assert.Single(new SelraTix.AppDeployToolkit.V3.RemoveMsiUsingProductNameScript(Assert.IsType<RegionFragment>(root.Children[0])).IncludedApplications);
        Assert.Equal("Sample, Inc.", filter.Value);
        Assert.Equal(SelraTix.AppDeployToolkit.V3.RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType.Contains, filter.MatchType);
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
