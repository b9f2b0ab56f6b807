// Does msiexec's part for one managed custom action and no more: a database made for the run, a Session over it,
// the properties or CustomActionData the action reads, the call (an exception fails the action, as the DTF host
// does), then the ActionResult. The stand-in Session prints each line the action logs and each message it sends.
extern alias RunningProcesses;
extern alias PackageDependencies;

using System.Diagnostics;
using Microsoft.Deployment.WindowsInstaller;

string action = args.Length > 0 ? args[0] : string.Empty;
string argument = args.Length > 1 ? args[1] : null;
string folder = Directory.CreateTempSubdirectory("ca-host-").FullName;
Process probe = null;
try
{
    using var database = new Database(Path.Combine(folder, "run.msi"), DatabaseOpenMode.Create);
    database.Execute("CREATE TABLE `Property` (`Property` CHAR(72) NOT NULL, `Value` LONGCHAR NOT NULL LOCALIZABLE PRIMARY KEY `Property`)");
    database.Execute("INSERT INTO `Property` (`Property`, `Value`) VALUES ('ProductName', 'Custom action host run')");
    Func<Session, ActionResult> call;
    switch (action)
    {
        case "detect-processes":
        case "stop-processes":
            probe = StartProbe(folder);
            Console.WriteLine($"Started {probe.ProcessName} (PID {probe.Id}) for the run.");
            if (action == "detect-processes")
            {
                call = session =>
                {
                    session["UILevel"] = argument ?? "5";
                    session["MP_DetectRunningProcesses"] = probe.ProcessName;
                    return RunningProcesses::SelraTix.CustomActions.CustomAction.DetectRunningProcesses(session);
                };
            }
            else
            {
                call = session =>
                {
                    session["MP_StopRunningProcesses"] = probe.ProcessName;
                    return RunningProcesses::SelraTix.CustomActions.CustomAction.StopRunningProcesses(session);
                };
            }
            break;
        case "detect-dependencies":
            database.Execute("CREATE TABLE `MP_PackageDependencies` (`Ordering` SHORT NOT NULL, `DisplayName` CHAR(255), `NamePattern` CHAR(255), " +
                "`MinVersion` CHAR(72), `DetectionScript` LONGCHAR, `InstallScript` LONGCHAR PRIMARY KEY `Ordering`)");
            using (var row = new Record(4))
            {
                // With "registry" the dependency has no detection script and is looked up in the Uninstall keys.
                row[1] = "Example Runtime";
                row[2] = "^Example Runtime";
                row[3] = "1.0";
                row[4] = argument == "registry" ? null : @"Test-Path 'C:\Program Files\Example Runtime\runtime.exe'";
                database.Execute("INSERT INTO `MP_PackageDependencies` (`Ordering`, `DisplayName`, `NamePattern`, `MinVersion`, `DetectionScript`) VALUES (0, ?, ?, ?, ?)", row);
            }
            call = PackageDependencies::SelraTix.CustomActions.CustomAction.DetectPackageDependencies;
            break;
        case "remove-from-profile":
            call = session =>
            {
                session["CustomActionData"] = argument;
                return RemoveFromUserProfile.CustomActions.RemoveFromUserProfile(session);
            };
            break;
        case "run-powershell":
            call = session =>
            {
                session["CustomActionData"] = argument;
                return ExecutePowerShell.CustomActions.ExecutePowerShell(session);
            };
            break;
        default:
            Console.WriteLine("Usage: CustomActionHost detect-processes [UILevel] | stop-processes | detect-dependencies [registry]");
            Console.WriteLine("                        | remove-from-profile <relative path> | run-powershell <script text>");
            return 1;
    }

    using Session session = Session.Create(database);
    ActionResult result;
    try
    {
        result = call(session);
    }
    catch (Exception exception)
    {
        session.Log("Exception thrown by custom action: " + exception.GetType().FullName + ": " + exception.Message.Split('\n')[0]);
        result = ActionResult.Failure;
    }
    Console.WriteLine($"ActionResult: {result} ({session.LogLines.Count} lines logged, {session.Messages.Count} messages sent)");
    if (probe != null)
    {
        Console.WriteLine(probe.HasExited ? $"PID {probe.Id} has ended." : $"PID {probe.Id} is still running.");
    }
    return result == ActionResult.Success ? 0 : 2;
}
finally
{
    if (probe != null && !probe.HasExited)
    {
        probe.Kill();
        probe.WaitForExit();
    }
    Directory.Delete(folder, true);
}

// A copy of sleep under a name made for the run (15 characters, the longest process name Linux keeps), so the
// pattern matches this process and no other.
static Process StartProbe(string folder)
{
    string name = "caprobe" + Guid.NewGuid().ToString("N").Substring(0, 8);
    string path = Path.Combine(folder, name);
    File.Copy(File.Exists("/usr/bin/sleep") ? "/usr/bin/sleep" : "/bin/sleep", path);
    File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
    return Process.Start(path, "300");
}
