extern alias RunningProcesses;

using System.Text.RegularExpressions;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;
using CustomAction = RunningProcesses::SelraTix.CustomActions.CustomAction;

namespace SelraTix.Tests.CustomActions;

public class RunningProcessesTests
{
    [Fact]
    public void DetectRunningProcessesReportsAMatchingProcessAsFilesInUse()
    {
        using var run = new CustomActionRun();
        var probe = run.StartProbe("ca(probe");
        using Session session = run.NewSession();
        session["UILevel"] = "5";
        // A case-insensitive regular expression, anchored to the whole name.
        session["MP_DetectRunningProcesses"] = "notrunning.exe|^" + Regex.Escape(probe.ProcessName.ToUpperInvariant()) + "$";

        Assert.Equal(ActionResult.Success, CustomAction.DetectRunningProcesses(session));

        Assert.Contains($"Running process detected: {probe.ProcessName} | {probe.Id}", session.LogLines);
        var message = Assert.Single(session.Messages);
        Assert.Equal(InstallMessage.Info, message.Key);
        Assert.Equal("FilesInUse", message.Value[0]);
        Assert.Equal($"PID={probe.Id}", message.Value[1]);
        Assert.False(probe.HasExited);
    }

    [Fact]
    public void APatternThatIsNoRegularExpressionMatchesAsText()
    {
        using var run = new CustomActionRun();
        var probe = run.StartProbe("ca(probe");
        using Session session = run.NewSession();
        // "ca(probe…" leaves a group open: as a regular expression it throws, as text it matches.
        session["MP_DetectRunningProcesses"] = probe.ProcessName;

        Assert.Equal(ActionResult.Success, CustomAction.DetectRunningProcesses(session));

        Assert.Contains($"Running process detected: {probe.ProcessName} | {probe.Id}", session.LogLines);
    }

    [Fact]
    public void ASilentInstallFailsOnARunningProcessUnlessAnEmbeddedUIShowsIt()
    {
        using var run = new CustomActionRun();
        var probe = run.StartProbe("caprobe");

        using Session silent = run.NewSession();
        silent["UILevel"] = "2";
        silent["MP_DetectRunningProcesses"] = probe.ProcessName;
        Assert.Equal(ActionResult.Failure, CustomAction.DetectRunningProcesses(silent));
        Assert.Contains("Failing silent installation due to detected running processes.", silent.LogLines);
        Assert.Empty(silent.Messages);

        using Session embedded = run.NewSession();
        embedded["UILevel"] = "2";
        embedded["MSICLIENTUSESEMBEDDEDUI"] = "1";
        embedded["MP_DetectRunningProcesses"] = probe.ProcessName;
        Assert.Equal(ActionResult.Success, CustomAction.DetectRunningProcesses(embedded));
        Assert.Single(embedded.Messages);
    }

    [Fact]
    public void StopRunningProcessesStopsAMatchingProcess()
    {
        using var run = new CustomActionRun();
        var probe = run.StartProbe("caprobe");
        using Session session = run.NewSession();
        session["MP_StopRunningProcesses"] = "^" + probe.ProcessName + "$";

        Assert.Equal(ActionResult.Success, CustomAction.StopRunningProcesses(session));

        Assert.Contains($"Process stopped: {probe.ProcessName} | {probe.Id}", session.LogLines);
        Assert.True(probe.WaitForExit(5000));
    }

    [Fact]
    public void BothActionsFailWhenThePatternListHoldsOnlySeparators()
    {
        using var run = new CustomActionRun();
        using Session session = run.NewSession();
        session["MP_DetectRunningProcesses"] = "||";
        session["MP_StopRunningProcesses"] = "|";

        Assert.Equal(ActionResult.Failure, CustomAction.DetectRunningProcesses(session));
        Assert.Equal(ActionResult.Failure, CustomAction.StopRunningProcesses(session));
        Assert.Equal(2, session.LogLines.Count(l => l.StartsWith("Empty args.")));
    }
}
