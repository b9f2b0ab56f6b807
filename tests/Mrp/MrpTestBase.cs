using BriroVexCL;
using SelraTix.Commons;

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

    protected string WriteFile(string relativePath, string content)
    {
        var path = Path.Combine(Folder, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, content);
        return path;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _previousConfigHome);
        Directory.Delete(Folder, true);
    }
}
