/*
 * Launches the bundled PowerShell language server as a hidden child process and exchanges Language
 * Server Protocol messages with it over a named pipe. Start builds the command line, waits for the
 * server to write session.json into a per-session temp folder, reads the pipe name from it and
 * connects, and only then returns an instance. Every failure on that path kills the process (if it
 * is still running) and deletes the temp folders before throwing. Once running, a background task
 * reads framed messages and raises MessageReceived, while SendMessage writes framed messages on
 * the caller's thread. Dispose, or the process exiting by itself, stops reading, closes the pipe,
 * kills the process, removes the temp folders and raises Terminated.
 */
using System.Diagnostics;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using System.Text.Json;
using SelraTix.Commons;

namespace MasterWrapper.UI.PowerShell;

internal class PowerShellEditorServices : IDisposable
{
    /// <summary>
    /// Shared parent for all sessions; each Start call adds its own editor_{guid} folder beneath
    /// it, so concurrent editors get separate logs and session files.
    /// </summary>
    private static readonly string TempDirPath = Path.Combine(Path.GetTempPath(), "MasterWrapper");

    /// <summary>
    /// Folder under the application's base directory holding the bundled server; it supplies both
    /// the start script path and the -BundledModulesPath argument.
    /// </summary>
    private static readonly string PowershellLspServerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Editor",
        "PowerShellEditorServices");

    public delegate void PSESMessageReceivedHandler(string message);

    /// <summary>
    /// fromOutside is true when the server process exited by itself and false when Dispose was
    /// called.
    /// </summary>
    public delegate void PSESSTerminatedHandler(bool fromOutside);

    private readonly Process _process;
    private readonly NamedPipeClientStream _namedPipeClientStream;
    /// <summary>
    /// _sessionTempDir is the editor_{guid} folder holding logs and session.json;
    /// _psesSessionTempDir is PSES-{process id} under the system temp path. Dispose deletes both.
    /// </summary>
    private readonly string _sessionTempDir;
    private readonly string _psesSessionTempDir;

    /// <summary>
    /// _disposing is set at the start of teardown and polled by the reader task, so the task
    /// returns at its next message boundary.
    /// </summary>
    private bool _disposing;
    private bool _disposed;

    /// <summary>
    /// Takes ownership of a started process and a connected pipe; Start creates and validates both,
    /// and Dispose releases them along with both temp folders.
    /// </summary>
    public PowerShellEditorServices(Process process, NamedPipeClientStream namedPipeClientStream,
        string sessionTempDir, string psesSessionTempDir)
    {
        _process = process;
        _namedPipeClientStream = namedPipeClientStream;
        _sessionTempDir = sessionTempDir;
        _psesSessionTempDir = psesSessionTempDir;
    }

    public event PSESMessageReceivedHandler? MessageReceived;

    public event PSESSTerminatedHandler? Terminated;

    /// <summary>
    /// Blocks the calling thread for up to about 30 seconds waiting for session.json, plus up to 5
    /// seconds for the pipe connection; a null, empty or missing projectDirectory raises
    /// ArgumentException before anything is started.
    /// </summary>
    public static PowerShellEditorServices Start(string projectDirectory, params string[] additionalModules)
    {
        ArgumentException.ThrowIfNullOrEmpty(projectDirectory);
        if (!Directory.Exists(projectDirectory))
        {
            throw new ArgumentException("Invalid project directory. Does not exist.");
        }

        if (!Directory.Exists(TempDirPath))
        {
            Directory.CreateDirectory(TempDirPath);
        }

        // A fresh GUID per call gives each session its own folder, e.g.
        // <temp>\MasterWrapper\editor_<guid>\session.json.
        var sessionTempDir = Path.Combine(TempDirPath, $"editor_{Guid.NewGuid()}");
        var psesStartScript = Path.Combine(PowershellLspServerPath, "PowerShellEditorServices", "Start-EditorServices.ps1");
        var psesLogsDir = Path.Combine(sessionTempDir, "logs");
        var psesSessionFile = Path.Combine(sessionTempDir, "session.json");

        if (!Directory.Exists(sessionTempDir))
        {
            Directory.CreateDirectory(sessionTempDir);
        }

        // The host version passed to the server is the entry assembly's version string, e.g.
        // 1.2.0.0.
        var version = Assembly.GetEntryAssembly()!.GetName().Version!.ToString();
        // Uses Windows PowerShell from the x86 system folder rather than whatever is on PATH; on
        // 64-bit Windows that folder is SysWOW64.
        var executable = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86),
            "WindowsPowerShell", "v1.0", "powershell.exe");
        // Paths are wrapped in single quotes inside a double-quoted -Command, with single quotes
        // doubled; a path containing a double quote breaks this command line.
        var arguments = $"-NoProfile -ExecutionPolicy Bypass -Command \"& '{psesStartScript.Replace("'", "''")}' " +
                        "-HostName 'Master Wrapper Powershell Editor Services Host' " +
                        "-HostProfileId 'MwPsEditorServicesHost' " +
                        $"-HostVersion '{version}' " +
                        $"-BundledModulesPath '{PowershellLspServerPath.Replace("'", "''")}' " +
                        $"-AdditionalModules {CollectAdditionalModules(projectDirectory)} " +
                        "-LogLevel Trace " +
                        $"-LogPath '{Path.Combine(sessionTempDir, "logs").Replace("'", "''")}' " +
                        $"-SessionDetailsPath '{psesSessionFile.Replace("'", "''")}' " +
                        "-FeatureFlags @() \"";

        Process process;

        try
        {
            process = new Process();
            process.StartInfo.FileName = executable;
            process.StartInfo.Arguments = arguments;
            process.StartInfo.CreateNoWindow = true;
            // UseShellExecute must be false for the environment variable added below to reach the
            // child.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.WorkingDirectory = projectDirectory;
            // The caller's modules reach the child only through one semicolon-separated
            // environment variable, so a.psm1 and b.psm1 become "a.psm1;b.psm1"; the
            // -AdditionalModules argument comes from CollectAdditionalModules instead.
            if (additionalModules.IsNotEmpty())
            {
                process.StartInfo.EnvironmentVariables.Add("MW_ADDITIONAL_MODULES", string.Join(";", additionalModules));
            }

            // Must be set before Start so that Exited fires; the instance relies on it to notice
            // the server exiting.
            process.EnableRaisingEvents = true;
            process.Start();

            ChildProcessTracker.AddProcess(process);
        }
        catch (Exception ex)
        {
            // Wraps the startup error with the full command line so it can be reproduced by hand.
            throw new PowershellLanguageServerException(
                "Failed to create Powershell LSP server: process startup error. " +
                $"Process startup command '{executable} {arguments}'", ex);
        }

        // Folder named after the child's process id under the system temp path; it is removed
        // together with the session folder on each failure path and in Dispose.
        var psesTempDirPath = Path.Combine(Path.GetTempPath(), $"PSES-{process.Id}");

        // Polls once a second: the file check runs before each sleep, so if session.json appears
        // after 4.5 s the loop sleeps five times and exits, and without it the loop breaks on the
        // first pass after 30 s.
        var stopwatch = Stopwatch.StartNew();
        while (!File.Exists(psesSessionFile))
        {
            if (stopwatch.Elapsed.TotalSeconds > 30)
            {
                break;
            }

            // An early exit fails immediately with the exit code instead of waiting out the
            // timeout; no kill is needed because the process has already ended.
            if (process.HasExited)
            {
                CleanupTempDirectories([sessionTempDir, psesTempDirPath]);
                throw new PowershellLanguageServerException(
                    "Failed to create Powershell LSP server: process exited: " +
                    $"{process.ExitCode}. Process startup command '{executable} {arguments}'");
            }

            Thread.Sleep(1000);
        }

        stopwatch.Stop();

        // Reached only when the timeout broke the loop; the still running process is killed so no
        // server is left without a client.
        if (!File.Exists(psesSessionFile))
        {
            TerminateProcess(process);
            CleanupTempDirectories([sessionTempDir, psesTempDirPath]);
            throw new PowershellLanguageServerException(
                "Failed to create Powershell LSP server: 'session.json' file was not created. " +
                $"Process startup command '{executable} {arguments}'");
        }

        var content = File.ReadAllText(psesSessionFile);
        JsonDocument document;
        try
        {
            document = JsonDocument.Parse(content);
        }
        catch (Exception ex)
        {
            TerminateProcess(process);
            CleanupTempDirectories([sessionTempDir, psesTempDirPath]);
            throw new PowershellLanguageServerException(
                $"Failed to create Powershell LSP server: invalid 'session.json' file. " +
                $"Process startup command '{executable} {arguments}'", ex);
        }

        // The parsed document is disposed on every exit from this block, including the throws
        // below and the successful return.
        using (document)
        {
            var root = document.RootElement;

            // Each validation failure below follows the same order: kill the process, delete both
            // temp folders, then throw with the command line.
            if (!root.TryGetProperty("languageServicePipeName", out var languageServicePipeNameElement))
            {
                TerminateProcess(process);
                CleanupTempDirectories([sessionTempDir, psesTempDirPath]);
                throw new PowershellLanguageServerException(
                    "Failed to create Powershell LSP server: 'languageServicePipeName' is missing. " +
                    $"Process startup command '{executable} {arguments}'");
            }

            var languageServicePipeName = languageServicePipeNameElement.GetString();

            if (string.IsNullOrEmpty(languageServicePipeName))
            {
                TerminateProcess(process);
                CleanupTempDirectories([sessionTempDir, psesTempDirPath]);
                throw new PowershellLanguageServerException(
                    "Failed to create Powershell LSP server: 'languageServicePipeName' is empty. " +
                    $"Process startup command '{executable} {arguments}'");
            }

            if (!languageServicePipeName.StartsWith(@"\\.\pipe\", StringComparison.OrdinalIgnoreCase))
            {
                TerminateProcess(process);
                CleanupTempDirectories([sessionTempDir, psesTempDirPath]);
                throw new PowershellLanguageServerException(
                    "Failed to create Powershell LSP server: 'languageServicePipeName' does not start with '\\\\.\\pipe\\'. " +
                    $"Process startup command '{executable} {arguments}'");
            }

            // session.json gives a full pipe path, while NamedPipeClientStream takes the server
            // "." and the bare name, so \\.\pipe\abc becomes abc.
            var namedPipeName = languageServicePipeName.Substring(@"\\.\pipe\".Length);

            var namedPipeClientStream = new NamedPipeClientStream(
                ".",
                namedPipeName,
                PipeDirection.InOut,
                PipeOptions.Asynchronous);

            try
            {
                // Waits at most 5000 ms for the server to accept; any exception here, a timeout
                // included, is reported as a connection failure.
                namedPipeClientStream.Connect(timeout: 5000);
            }
            catch
            {
                TerminateProcess(process);
                CleanupTempDirectories([sessionTempDir, psesTempDirPath]);
                throw new PowershellLanguageServerException(
                    "Failed to create Powershell LSP server: " +
                    $"failed to connect to named pipe with name {namedPipeName}. " +
                    $"Process startup command '{executable} {arguments}'");
            }

            var psesServer = new PowerShellEditorServices(process, namedPipeClientStream, sessionTempDir, psesTempDirPath);
            process.Exited += psesServer.Process_ExitedFromOutside;
            // Reading starts before Start returns, so a message that arrives before the caller
            // subscribes to MessageReceived is raised with no handler.
            psesServer.ReadFromPipe();
            return psesServer;
        }
    }

    /// <summary>
    /// Frames one message as the reader below expects: an ASCII Content-Length header and a blank
    /// line, then the UTF-8 body. The length counts bytes, not characters: {"a":"é"} is 9
    /// characters but 10 bytes. Both writers leave the pipe open, so disposing them does not close
    /// the connection.
    /// </summary>
    public void SendMessage(string message)
    {
        using var binaryHeaderWriter = new BinaryWriter(_namedPipeClientStream, Encoding.ASCII, leaveOpen: true);
        using var binaryWriter = new BinaryWriter(_namedPipeClientStream, Encoding.UTF8, leaveOpen: true);
        var messageContentBytes = Encoding.UTF8.GetBytes(message);
        byte[] headerBytes = Encoding.ASCII.GetBytes($"Content-Length: {messageContentBytes.Length}\r\n\r\n");
        binaryHeaderWriter.Write(headerBytes);
        binaryWriter.Write(messageContentBytes);
    }

    public void Dispose()
    {
        // Explicit disposal reports fromOutside as false to Terminated subscribers.
        Dispose(fromOutside: false);
    }

    /// <summary>
    /// Produces the text of the PowerShell array for -AdditionalModules: the bundled
    /// LoadScriptMetadata.ps1 path in single quotes when that file exists, otherwise an empty
    /// string.
    /// </summary>
    private static string CollectAdditionalModules(string projectDirectory)
    {
        List<string> result = [];
        var loadMetadataScriptPath = Path.Combine(PowershellLspServerPath, "MasterWrapperModules",
            "LoadScriptMetadata.ps1");
        if (File.Exists(loadMetadataScriptPath))
        {
            result.Add($"'{loadMetadataScriptPath.Replace("'", "''")}'");
        }

        return string.Join(",", result) ?? "";
    }

    /// <summary>
    /// Kills only if still running and waits for the exit, so callers can delete the temp folders
    /// afterwards; the Process object is disposed in both cases and must not be used after this
    /// call.
    /// </summary>
    private static void TerminateProcess(Process process)
    {
        using (process)
        {
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit();
            }
        }
    }

    /// <summary>
    /// Deletes each listed folder with all of its contents, skipping folders that do not exist.
    /// </summary>
    private static void CleanupTempDirectories(params string[] tempDirs)
    {
        foreach (var dir in tempDirs)
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, recursive: true);
            }
        }
    }

    /// <summary>
    /// The order matters: _disposing stops the reader loop, and Exited is unhooked so that killing
    /// the process does not re-enter here through Process_ExitedFromOutside. The pipe is closed
    /// before the kill, and Terminated is raised only after cleanup. A second call returns at once
    /// because of _disposed.
    /// </summary>
    private void Dispose(bool fromOutside)
    {
        if (_disposed)
        {
            return;
        }

        _disposing = true;
        _process.Exited -= Process_ExitedFromOutside;
        _namedPipeClientStream.Dispose();
        TerminateProcess(_process);
        CleanupTempDirectories([_sessionTempDir, _psesSessionTempDir]);
        _disposed = true;
        Terminated?.Invoke(fromOutside);
    }

    private void Process_ExitedFromOutside(object? sender, EventArgs e)
    {
        // Runs on the thread that raises Exited, so the cleanup and Terminated(true) happen there
        // rather than on the UI thread.
        Dispose(fromOutside: true);
    }

    /// <summary>
    /// Loops on the thread pool, reading one framed message per pass until the pipe disconnects,
    /// disposal begins or a header can't be parsed; each return ends reading for the rest of the
    /// session without disposing anything.
    /// </summary>
    private void ReadFromPipe()
    {
        Task.Run(() =>
        {
            using var binaryHeaderReader = new BinaryReader(_namedPipeClientStream, Encoding.ASCII, leaveOpen: true);
            using var binaryReader = new BinaryReader(_namedPipeClientStream, Encoding.UTF8, leaveOpen: true);
            while (_namedPipeClientStream.IsConnected)
            {
                if (_disposing || _disposed)
                {
                    return;
                }

                int c;
                var newLinesCount = 0;
                var headerStringBuilder = new StringBuilder();
                // Collects header characters up to the second line feed, so Content-Length:
                // 42\r\n\r\n ends right after its blank line; Read returning -1 at end of stream
                // stops collection early.
                while ((c = binaryHeaderReader.Read()) != -1)
                {
                    var ch = (char)c;
                    headerStringBuilder.Append(ch);
                    if (ch == '\n')
                    {
                        newLinesCount++;
                    }

                    if (newLinesCount == 2)
                    {
                        break;
                    }
                }

                var header = headerStringBuilder.ToString();
                // The match ignores case, and the text after the label is trimmed, so "42\r\n\r\n"
                // parses as 42; a missing label or a non-integer value ends the reader.
                var contentLengthIndex =
                    header.IndexOf("content-length: ", StringComparison.OrdinalIgnoreCase);
                if (contentLengthIndex == -1)
                {
                    return;
                }

                var contentLengthStr =
                    header.Substring(contentLengthIndex).Substring("content-length: ".Length)
                        .Trim();
                if (!int.TryParse(contentLengthStr, out var contentLength))
                {
                    return;
                }

                // Reads the body in chunks of at most 4096 bytes: a length of 10000 is requested
                // as 4096, 4096 and then the remaining 1808.
                var bufferSize = 4096;
                using var messageStream = new MemoryStream();
                var totalRead = 0;
                while (totalRead < contentLength)
                {
                    var remainingSize = contentLength - totalRead;
                    var bufferToRead = bufferSize > remainingSize ? remainingSize : bufferSize;
                    byte[] buffer = binaryReader.ReadBytes(bufferToRead);
                    messageStream.Write(buffer);
                    totalRead += bufferSize;
                }

                // Decoding happens only after all chunks are gathered, so a multi-byte character
                // split across a chunk boundary is decoded intact.
                var message = Encoding.UTF8.GetString(messageStream.ToArray());

                // Handlers run on the reader's thread pool thread, not on the UI thread.
                MessageReceived?.Invoke(message);
            }
        });
    }
}
