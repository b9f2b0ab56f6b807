using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace SelraTix.Tests.CustomActions;

public class UserProfileAndPowerShellTests
{
    [Theory]
    [InlineData("")]
    [InlineData("\\")]
    [InlineData(".")]
    [InlineData("AppData")]
    [InlineData("appdata\\ROAMING\\")]
    [InlineData("AppData\\Local\\Microsoft")]
    public void RemoveFromUserProfileRefusesAProfileRootFolder(string path)
    {
        using var run = new CustomActionRun();
        using Session session = run.NewSession();
        session["CustomActionData"] = path;

        Assert.Equal(ActionResult.Failure, RemoveFromUserProfile.CustomActions.RemoveFromUserProfile(session));

        Assert.Contains($"It is not allowed to remove {path}.", session.LogLines);
    }

    [Fact]
    public void RemoveFromUserProfileRemovesThePathFromRealProfilesOnly()
    {
        using var run = new CustomActionRun();
        // %SYSTEMDRIVE%\Users\ is Windows' layout; here the backslashes are part of one folder name.
        string drive = Path.Combine(run.Folder, "drive");
        string users = drive + "\\Users\\";
        foreach (string profile in new[] { "alice", "All Users", "bob" })
        {
            Directory.CreateDirectory(Path.Combine(users, profile, "Example"));
            if (profile != "bob")
            {
                File.WriteAllText(Path.Combine(users, profile, "NTUSER.DAT"), string.Empty);
            }
        }
        string systemDrive = Environment.GetEnvironmentVariable("SYSTEMDRIVE");
        Environment.SetEnvironmentVariable("SYSTEMDRIVE", drive);
        try
        {
            using Session session = run.NewSession();
            session["CustomActionData"] = "Example";

            Assert.Equal(ActionResult.Success, RemoveFromUserProfile.CustomActions.RemoveFromUserProfile(session));
        }
        finally
        {
            Environment.SetEnvironmentVariable("SYSTEMDRIVE", systemDrive);
        }

        Assert.False(Directory.Exists(Path.Combine(users, "alice", "Example")));
        Assert.True(Directory.Exists(Path.Combine(users, "All Users", "Example")));
        Assert.True(Directory.Exists(Path.Combine(users, "bob", "Example")));
    }

    [Fact]
    public void ExecutePowerShellLogsTheScriptOutputAndFailsOnANonZeroExitCode()
    {
        using var run = new CustomActionRun();
        run.PutFailingPowerShellOnPath();
        using Session session = run.NewSession();
        session["CustomActionData"] = "Write-Output 'installed'";

        Assert.Equal(ActionResult.Failure, ExecutePowerShell.CustomActions.ExecutePowerShell(session));

        // The test's powershell.exe prints the script file it was given: the CustomActionData.
        Assert.Contains("Write-Output 'installed'", session.LogLines);
        Assert.Contains(session.LogLines, l => l.EndsWith("with exit code:1"));
        // The script file named in the log is removed once PowerShell has ended.
        string started = session.LogLines.First(l => l.StartsWith("Executing "));
        string script = started.Substring(started.IndexOf("-File \"") + 7).TrimEnd('"');
        Assert.EndsWith(".ps1", script);
        Assert.False(File.Exists(script));
    }

    [Fact]
    public void ExecutePowerShellFailsWhenPowerShellCannotStart()
    {
        using var run = new CustomActionRun();
        using Session session = run.NewSession();
        session["CustomActionData"] = "Write-Output 'installed'";

        Assert.Equal(ActionResult.Failure, ExecutePowerShell.CustomActions.ExecutePowerShell(session));

        Assert.Contains(session.LogLines, l => l.StartsWith("Error occured in ExecutePowerShell: "));
    }
}
