extern alias PackageDependencies;

using Microsoft.Deployment.WindowsInstaller;
using Xunit;
using Record = Microsoft.Deployment.WindowsInstaller.Record;
using CustomAction = PackageDependencies::SelraTix.CustomActions.CustomAction;

namespace SelraTix.Tests.CustomActions;

public class PackageDependenciesTests
{
    private static void AddDependencyTable(CustomActionRun run, params (int Ordering, string DisplayName, string DetectionScript)[] rows)
    {
        run.Database.Execute("CREATE TABLE `MP_PackageDependencies` (`Ordering` SHORT NOT NULL, `DisplayName` CHAR(255), `NamePattern` CHAR(255), " +
            "`MinVersion` CHAR(72), `DetectionScript` LONGCHAR, `InstallScript` LONGCHAR PRIMARY KEY `Ordering`)");
        foreach (var row in rows)
        {
            using var record = new Record(3);
            record[1] = row.Ordering;
            record[2] = row.DisplayName;
            record[3] = row.DetectionScript;
            run.Database.Execute("INSERT INTO `MP_PackageDependencies` (`Ordering`, `DisplayName`, `DetectionScript`) VALUES (?, ?, ?)", record);
        }
    }

    [Fact]
    public void DetectPackageDependenciesFailsWithAnErrorWhenADetectionScriptFails()
    {
        using var run = new CustomActionRun();
        AddDependencyTable(run, (5, "Second Runtime", "Test-Path 'C:\\Second'"), (1, "First Runtime", "Test-Path 'C:\\First'"));
        run.PutFailingPowerShellOnPath();
        using Session session = run.NewSession();

        Assert.Equal(ActionResult.Failure, CustomAction.DetectPackageDependencies(session));

        // Checked in Ordering order; what the script writes to its error stream is logged too.
        var notFound = session.LogLines.Where(l => l.Contains("Package dependency not found")).ToList();
        Assert.Equal(new[]
        {
            "MP_PackageDependencies: Package dependency not found: First Runtime.",
            "MP_PackageDependencies: Package dependency not found: Second Runtime.",
        }, notFound);
        Assert.Contains("MP_PackageDependencies: PowerShell is not available here.", session.LogLines);
        var message = Assert.Single(session.Messages);
        Assert.Equal(InstallMessage.Error, message.Key);
        Assert.Equal("Failing installation due to missing dependencies.", message.Value[0]);
    }

    [Fact]
    public void APackageWithoutTheTableHasNoMissingDependency()
    {
        using var run = new CustomActionRun();
        using Session session = run.NewSession();

        Assert.Equal(ActionResult.Success, CustomAction.DetectPackageDependencies(session));

        Assert.Contains("All required dependencies are installed.", session.LogLines);
        Assert.Empty(session.Messages);
    }

    [Fact]
    public void UnderAnEmbeddedUIDependenciesAreNotChecked()
    {
        using var run = new CustomActionRun();
        AddDependencyTable(run, (0, "Runtime", "Test-Path 'C:\\Runtime'"));
        using Session session = run.NewSession();
        session["MSICLIENTUSESEMBEDDEDUI"] = "1";

        Assert.Equal(ActionResult.Success, CustomAction.DetectPackageDependencies(session));

        Assert.Equal(new[] { "Begin MP_DetectPackageDependencies" }, session.LogLines);
    }
}
