using System.Diagnostics;
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Tests.CustomActions;

/// <summary>
/// What msiexec gives a custom action, made for one test: a folder, a database with a Property table,
/// and a Session over it.
/// </summary>
public sealed class CustomActionRun : IDisposable
{
    private readonly List<Process> _probes = new();

    public CustomActionRun()
    {
        Folder = Directory.CreateTempSubdirectory("ca-tests-").FullName;
        Database = new Microsoft.Deployment.WindowsInstaller.Database(Path.Combine(Folder, "run.msi"), DatabaseOpenMode.Create);
        Database.Execute("CREATE TABLE `Property` (`Property` CHAR(72) NOT NULL, `Value` LONGCHAR NOT NULL LOCALIZABLE PRIMARY KEY `Property`)");
        Database.Execute("INSERT INTO `Property` (`Property`, `Value`) VALUES ('ProductName', 'Custom action tests')");
    }

    public string Folder { get; }

    public Microsoft.Deployment.WindowsInstaller.Database Database { get; }

    public Session NewSession() => Session.Create(Database);

    /// <summary>
    /// Starts a copy of sleep under a name made for the test (15 characters, the longest process name Linux
    /// keeps), so that a pattern of that name matches this process and no other.
    /// </summary>
    public Process StartProbe(string prefix)
    {
        string name = prefix + Guid.NewGuid().ToString("N").Substring(0, 15 - prefix.Length);
        string path = Path.Combine(Folder, name);
        File.Copy(File.Exists("/usr/bin/sleep") ? "/usr/bin/sleep" : "/bin/sleep", path);
        File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Process probe = Process.Start(path, "300");
        _probes.Add(probe);
        return probe;
    }

    /// <summary>
    /// Puts a folder first on PATH with "powershell.exe" and "Powershell.exe" (there is none here) that print
    /// the -File script they are given, write an error and exit with 1; PATH is restored on Dispose.
    /// </summary>
    public void PutFailingPowerShellOnPath()
    {
        string bin = Path.Combine(Folder, "bin");
        Directory.CreateDirectory(bin);
        foreach (string name in new[] { "powershell.exe", "Powershell.exe" })
        {
            string path = Path.Combine(bin, name);
            File.WriteAllText(path, "#!/bin/sh\nfor last; do :; done\n[ -f \"$last\" ] && cat \"$last\"\necho 'PowerShell is not available here.' >&2\nexit 1\n");
            File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }
        _path ??= Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + _path);
    }

    private string _path;

    public void Dispose()
    {
        foreach (Process probe in _probes)
        {
            if (!probe.HasExited)
            {
                probe.Kill();
                probe.WaitForExit();
            }
            probe.Dispose();
        }
        if (_path != null)
        {
            Environment.SetEnvironmentVariable("PATH", _path);
        }
        Database.Close();
        Directory.Delete(Folder, true);
    }
}
