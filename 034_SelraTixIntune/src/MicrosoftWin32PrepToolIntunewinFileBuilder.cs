/*
 * Builds a .intunewin package from the folder that holds a setup file by running the Win32 content
 * prep tool, IntuneWinAppUtil.exe, under conhost.exe. When the tool and its license terms are
 * absent, they are downloaded into the configured folder, and the executable's embedded signature
 * is checked before use. While the tool runs, its output lines are scanned for percentages, for
 * the tool's temporary folder and for ERROR lines, and a cancellation token kills its processes.
 * The finished file is named from a deployment script's vendor, name and version when one is
 * found, otherwise from the setup file, and moved beside the source folder. Getting the tool and
 * the final move both run under a machine-wide named mutex.
 */
using SelraTix.Commons;
using SelraTix.Intune.Config;
using SelraTix.WinTrust;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace SelraTix.Intune
{
    public class MicrosoftWin32PrepToolIntunewinFileBuilder : IIntunewinFileBuilder
    {
        private const string MSPrepToolExeDownloadUrl = "https://raw.githubusercontent.com/microsoft/Microsoft-Win32-Content-Prep-Tool/v1.8.7/IntuneWinAppUtil.exe";
        private const string MSPrepToolLicenseDownloadUrl = "https://raw.githubusercontent.com/microsoft/Microsoft-Win32-Content-Prep-Tool/v1.8.7/Microsoft License Terms For Win32 Content Prep Tool.pdf";

        private readonly IntuneSettings _intuneSettings;

        public MicrosoftWin32PrepToolIntunewinFileBuilder(IntuneSettings intuneSettings)
        {
            _intuneSettings = intuneSettings;
        }

        /// <summary>
        /// Returns the path of the moved .intunewin file. Progress is counted out of 100, matching
        /// the percentages read from the tool's output.
        /// </summary>
        public string Build(string setupFilePath, IntuneProgressCallback? intuneProgressCallback = null, CancellationToken cancellationToken = default)
        {
            intuneProgressCallback?.AddTotal(100);

            var prepToolLocation = _intuneSettings.Convert.MSPrepToolFolder;
            setupFilePath = Path.GetFullPath(Environment.ExpandEnvironmentVariables(setupFilePath));
            prepToolLocation = Path.GetFullPath(Environment.ExpandEnvironmentVariables(prepToolLocation));

            var setupFile = Path.GetFileName(setupFilePath);
            var sourceDir = Path.GetDirectoryName(setupFilePath);
            // The package is written to parentDir, so the setup file must sit in a subfolder: for
            // C:\setup.exe the source folder is C:\ and GetDirectoryName gives null.
            var parentDir = Path.GetDirectoryName(sourceDir);
            if (parentDir.IsEmpty())
            {
                throw new IntunewinProcessingException("Setup file must be within a folder.");
            }

            // The mutex keeps concurrent builds on this machine from downloading the tool into the
            // same files at once.
            var prepToolPath = WithMutex(() => GetMSContentPrepTool(prepToolLocation));
            CheckCancellation(cancellationToken);

            var tempOutputDir = Path.Combine(Path.GetTempPath(), $"mpt_{Guid.NewGuid().ToString().ToLower()}");
            // The tool names its output after the setup file, so setup.exe gives setup.intunewin
            // in the GUID-named temp folder.
            var tempOutputFile = Path.Combine(tempOutputDir, Path.ChangeExtension(setupFile, ".intunewin"));
            string? prepToolTempDir = null;

            try
            {
                using var process = new Process();
                process.StartInfo.FileName = "conhost.exe";
                process.StartInfo.Arguments = $"\"{prepToolPath}\" -q -c \"{sourceDir}\" -s \"{setupFile}\" -o \"{tempOutputDir}\"";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                if (intuneProgressCallback != null)
                {
                    process.StartInfo.CreateNoWindow = false;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                }
                string? error = null;

                var prepToolTempDirBuilder = new StringBuilder();
                // Handles output line by line; e.Data is null once the stream ends, and the empty
                // check skips it.
                process.OutputDataReceived += (o, e) =>
                {
                    var outputText = e.Data;

                    if (outputText.IsEmpty())
                    {
                        return;
                    }

                    // Lines are joined until the tool prints its quoted working path. For
                    // '...\Temp\abc\IntuneWinPackage\Contents\IntunePackage.intunewin' the
                    // captured folder is ...\Temp\abc, which the finally block deletes.
                    if (prepToolTempDir.IsEmpty())
                    {
                        prepToolTempDirBuilder.Append(outputText);
                        var prepToolTempDirMatch = Regex.Match(
                            prepToolTempDirBuilder.ToString(),
                            @"'(?<folder>[^']*?)\\IntuneWinPackage\\Contents\\IntunePackage\.intunewin'");

                        if (prepToolTempDirMatch.Success)
                        {
                            prepToolTempDir = prepToolTempDirMatch.Groups["folder"].Value;
                        }
                    }

                    if (intuneProgressCallback != null)
                    {
                        // The last percentage on a line counts, and only increases are applied, so
                        // a line showing 30% after 45% leaves progress at 45.
                        var progressMatches = Regex.Matches(outputText, @"\b(100|[0-9]{1,2})%").OfType<Match>();
                        var progressMatch = progressMatches.LastOrDefault();
                        if (progressMatch != null && progressMatch.Success && progressMatch.Groups.Count > 1 && int.TryParse(progressMatch.Groups[1].Value, out int progress))
                        {
                            if (progress > intuneProgressCallback.Processed)
                            {
                                intuneProgressCallback.SetProcessed(progress);
                            }
                        }
                    }

                    if (outputText.StartsWith("ERROR", StringComparison.OrdinalIgnoreCase))
                    {
                        // Takes the text after the second occurrence of error, ignoring case, so
                        // ERROR Something Error bad input gives bad input. With a single
                        // occurrence, the fallback strips leading E, R and O characters and spaces
                        // instead. A later ERROR line replaces an earlier one.
                        var errorLine = Regex.Match(outputText, @"^(?:.*?Error){2}\s*(.*)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        if (errorLine.Success && errorLine.Groups.Count > 1)
                        {
                            //// Match should have two groups - group[0] is the whole pattern, group[1] is the portion matching the wildcard (.*)
                            error = errorLine.Groups[1].ToString();
                        }
                        else
                        {
                            error = outputText.TrimStart("ERROR".ToCharArray()).TrimStart();
                        }
                    }
                };

                // On cancellation, finds the children of the conhost process through WMI by parent
                // process id and kills them; a child that has already exited makes Kill throw, and
                // that is ignored. The registration is disposed after WaitForExit, so no kill runs
                // once the tool is done.
                using (cancellationToken.Register(() =>
                {
                    // Kills child process(es) of the conhost.exe using WMI
                    if (process.HasExited)
                    {
                        return;
                    }

                    var conhostPid = process.Id;
                    using ManagementObjectSearcher searcher = new($"Select * From Win32_Process Where ParentProcessID={conhostPid}");
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        using (mo)
                        {
                            try
                            {
                                Process.GetProcessById(Convert.ToInt32(mo["ProcessID"])).Kill();
                            }
                            catch { }
                        }
                    }
                }))
                {
                    process.Start();
                    process.BeginOutputReadLine(); // Begin asynchronous read of output of process
                    // The parameterless WaitForExit also waits for the asynchronous output
                    // handlers to finish, so error and prepToolTempDir are final afterwards.
                    process.WaitForExit();
                    process.CancelOutputRead(); // StandardOutput on process has already been read by internal calls, so we need to stop event handling of this process.
                }
                // Checked first, so a cancelled build reports TaskCanceledException rather than
                // the tool's error or exit code.
                CheckCancellation(cancellationToken);

                if (error.IsNotEmpty())
                {
                    throw new IntunewinProcessingException(error);
                }

                if (process.ExitCode != 0)
                {
                    throw new IntunewinProcessingException($"Microsoft-Win32-Content-Prep-Tool failed to convert contents of '{sourceDir}' to intunewin file.");
                }

                if (!File.Exists(tempOutputFile))
                {
                    throw new IntunewinProcessingException($"Microsoft-Win32-Content-Prep-Tool failed to convert contents of '{sourceDir}' to intunewin file.");
                }

                // Deploy-Application.ps1 declares [string]$appName = '...' style variables. When
                // it is absent, Invoke-AppDeployToolkit.ps1 is searched for an $adtSession =
                // @{...} hashtable, and [^{}]* keeps the match inside that one hashtable.
                var opScriptPath = Path.Combine(sourceDir, "Deploy-Application.ps1");
                var regexAppnamePattern = @"(\[string\]\$appName\s*=\s*'\s*)(.*)(')";
                var regexVersionPattern = @"(\[string\]\$appVersion\s*=\s*'\s*)(.*)(')";
                var regexVendorPattern = @"(\[string\]\$appVendor\s*=\s*'\s*)(.*)(')";
                if (!File.Exists(opScriptPath))
                {
                    opScriptPath = Path.Combine(sourceDir, "Invoke-AppDeployToolkit.ps1");
                    regexAppnamePattern = @"\$adtSession\s*=\s*@\{[^{}]*?(AppName\s*=\s*'\s*)(.*)(')";
                    regexVersionPattern = @"\$adtSession\s*=\s*@\{[^{}]*?(AppVersion\s*=\s*'\s*)(.*)(')";
                    regexVendorPattern = @"\$adtSession\s*=\s*@\{[^{}]*?(AppVendor\s*=\s*'\s*)(.*)(')";
                }
                string outputFile;
                if (!File.Exists(opScriptPath))
                {
                    outputFile = Path.Combine(parentDir, Path.ChangeExtension(setupFile, ".intunewin"));
                }
                else
                {
                    using (Stream opScriptStream = File.OpenRead(opScriptPath))
                    {
                        using (StreamReader sourceOpStreamReader = new StreamReader(opScriptStream))
                        {
                            string fileContents = sourceOpStreamReader.ReadToEnd();
                            // Group 2 is the value between the quotes, so [string]$appName = 'My
                            // App' gives My App. A missing value is null and interpolates as
                            // empty, as in _My App_1.0.
                            var appName = RegexMatch(fileContents, regexAppnamePattern, 2);
                            var appVersion = RegexMatch(fileContents, regexVersionPattern, 2);
                            var appVendor = RegexMatch(fileContents, regexVendorPattern, 2);
                            // Invalid file name characters are dropped and spaces become
                            // underscores, so Vendor, My App and 1.0 give
                            // Vendor_My_App_1.0.intunewin.
                            string outputFileName = FormatOutputFileName($"{appVendor}_{appName}_{appVersion}.intunewin");
                            outputFile = Path.Combine(parentDir,outputFileName);
                        }
                    }
                }
                // The free-name search and the move share the mutex, so two builds do not both
                // claim one name: if X.intunewin is taken the file becomes X (1).intunewin, then X
                // (2).intunewin.
                outputFile = WithMutex(() => 
                {
                    var counter = 0;
                    var destFilePath = outputFile;
                    var destFileName = Path.GetFileNameWithoutExtension(destFilePath);
                    var destDirName = Path.GetDirectoryName(destFilePath);

                    while (File.Exists(destFilePath))
                    {
                        counter++;
                        destFilePath = Path.Combine(destDirName, $"{destFileName} ({counter}).intunewin");
                    }

                    File.Move(tempOutputFile, destFilePath);
                    return destFilePath;
                });

                return outputFile;
            }
            finally
            {
                // Runs on success, failure and cancellation, removing the temp output folder and,
                // if its path was read from the output, the tool's own temp folder.
                if (Directory.Exists(tempOutputDir))
                {
                    Directory.Delete(tempOutputDir, true);
                }

                if (prepToolTempDir.IsNotEmpty() && Directory.Exists(prepToolTempDir))
                {
                    Directory.Delete(prepToolTempDir, true);
                }
            }
        }

        /// <summary>
        /// Downloads only the missing files, in parallel, and checks the executable's embedded
        /// signature on every call, so a file already in the folder is checked too. A failed
        /// download surfaces from Task.WaitAll as an AggregateException.
        /// </summary>
        private static string GetMSContentPrepTool(string location)
        {
            var prepToolPath = Path.Combine(location, "IntuneWinAppUtil.exe");
            var prepToolLocensePath = Path.Combine(location, "Microsoft License Terms For Win32 Content Prep Tool.pdf");

            var downloadTasks = new List<Task>();
            if (!File.Exists(prepToolPath))
            {
                downloadTasks.Add(DownloadFile(MSPrepToolExeDownloadUrl, prepToolPath));
            }
            if (!File.Exists(prepToolLocensePath))
            {
                downloadTasks.Add(DownloadFile(MSPrepToolLicenseDownloadUrl, prepToolLocensePath));
            }

            Task.WaitAll(downloadTasks.ToArray());
            if (!File.Exists(prepToolPath))
            {
                throw new IntunewinProcessingException($"Failed to resolve Microsoft-Win32-Content-Prep-Tool executable.");
            }

            if (WinTrustVerifier.VerifyEmbeddedSignature(prepToolPath) != WinVerifyTrustResult.Success)
            {
                throw new IntunewinProcessingException($"Microsoft-Win32-Content-Prep-Tool executable is not trusted. Path to executable - {prepToolPath}.");
            }

            return prepToolPath;
        }

        private static async Task DownloadFile(string sourceUrl, string outputFile)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(outputFile));
                // Adds TLS 1.1 and 1.2 to the protocols already enabled; the setting applies to
                // the whole process.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                using WebClient client = new();
                // The synchronous download runs on a pool thread, so both files can download at
                // once.
                await Task.Run(() => client.DownloadFile(sourceUrl, outputFile));
            }
            catch (Exception exception)
            {
                throw new IntunewinProcessingException(
                    $"Failed to download Microsoft-Win32-Content-Prep-Tool. Reason: {exception.Message}",
                    exception);
            }
        }

        /// <summary>
        /// Returns null when the pattern does not match or has too few groups.
        /// </summary>
        private static string RegexMatch(string input, string pattern, int group)
        {
            Match m = Regex.Match(input, pattern, RegexOptions.IgnoreCase);

            return m.Success && m.Groups.Count > group
                ? m.Groups[group].Value
                : null;
        }

        private static string FormatOutputFileName(string input)
        {
            var illegalChars = Path.GetInvalidFileNameChars();
            var sanitizedString = new string(input.Where(c => !illegalChars.Contains(c)).ToArray());
            return sanitizedString.Replace(" ", "_");
        }

        /// <summary>
        /// Throws TaskCanceledException, so cancellation surfaces as an exception from Build.
        /// </summary>
        private static void CheckCancellation(CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                throw new TaskCanceledException("Upload cancelled by user.");
            }
        }

        /// <summary>
        /// The Global\ prefix makes the mutex shared by processes across sessions on the machine.
        /// AbandonedMutexException means a previous holder ended without releasing it; the wait
        /// still takes ownership, so work goes on and the release in finally is valid.
        /// </summary>
        private static T WithMutex<T>(Func<T> supplier)
        {
            using var mutex = new Mutex(false, "Global\\SelraTix.Intune.Convert");
            try
            {
                mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
            }

            try
            {
                return supplier.Invoke();
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
    }
}
