/*
 * Packages an application folder into an .intunewin file by running the content prep tool, then
 * renames the result after the script's vendor, name and version. Execute checks the -Path
 * argument and the folder layout, downloads the tool into a folder under AppData, and runs it on
 * the script's folder. It reads the three values from Deploy-Application.ps1, builds the new file
 * name with FormatOutput, moves the package, and shows it in Explorer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.Logging;

namespace BriroVexCL
{
    public class PSADTtoIntunewinCommand : CLCommand
    {
        private static readonly CommandLineArg PathParam = new CommandLineArg("-Path");

        public override string CommandName { get; } = "PSADTtoIntunewin";

        /// <summary>
        /// Widens the process-wide TLS setting by OR-ing flags in, so protocols already enabled
        /// stay on. Any download error is rethrown as a CommandExecutionException naming only the
        /// URL.
        /// </summary>
        public static void DownloadFile(string url, string filePath)
        {
            // Enable TLS 1.1 and TLS 1.2
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            using (WebClient client = new WebClient())
            {
                try
                {
                    Logger.Info($"Downloading file from \"{url}\" to \"{filePath}\"");
                    client.DownloadFile(url, filePath);
                    Logger.Info("Download completed");
                    return;
                }
                catch
                {
                    throw new CommandExecutionException($"Failed to download file from: \"{url}\"", true);
                }
            }
        }

        public override void Execute(string[] args)
        {
            // Throws before any file is touched when no arguments are given.
            if (args.IsEmpty())
            {
                throw new UnsupportedCLArgException("No input parameters were provided");
            }
            string scriptFilePath = GetParamValue(args, PathParam);
            string scriptFileName = Path.GetFileName(scriptFilePath);
            if (!File.Exists(scriptFilePath))
            {
                throw new CommandExecutionException($"File does not exist:{scriptFilePath}", true);
            }
            // The package is the folder holding the -Path file, and output goes to the folder
            // above it. For example, C:\Pkg\App\Setup.exe gives package C:\Pkg\App and output
            // C:\Pkg.
            string packagePath = Path.GetDirectoryName(scriptFilePath);
            string outputFolder = Directory.GetParent(packagePath).SafeToString();
            // The version values are always read from Deploy-Application.ps1 in the package
            // folder, whatever file -Path names.
            string psadtScriptPath = Path.Combine(packagePath, "Deploy-Application.ps1");


            if (!Directory.Exists(Path.Combine(packagePath, "AppDeployToolkit")))
            {
                throw new CommandExecutionException($"Not a valid PSADT wrapper detected, please make sure that \"AppDeployToolkit\" folder exists.", true);
            }

            string MPFolder = Environment.ExpandEnvironmentVariables(Path.Combine("%AppData%", "SelraTix", "Microsoft-Win32-Content-Prep-Tool"));
            string intunewinPath = Path.Combine(MPFolder, "IntuneWinAppUtil.exe");

            //make sure content prep tool exist in expected location
            CreateFolderStructure(MPFolder);
            // Both files are downloaded on every run, even if they already exist.
            DownloadFile("https://raw.githubusercontent.com/microsoft/Microsoft-Win32-Content-Prep-Tool/v1.8.5/IntuneWinAppUtil.exe", intunewinPath);
            DownloadFile("https://raw.githubusercontent.com/microsoft/Microsoft-Win32-Content-Prep-Tool/v1.8.5/Microsoft License Terms For Win32 Content Prep Tool.pdf", Path.Combine(MPFolder, "Microsoft License Terms For Win32 Content Prep Tool.pdf"));


            // Create process info with arguments
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                CreateNoWindow = true,
                UseShellExecute = true,
                Arguments = $"\"{intunewinPath}\" -c \"{packagePath}\" -s \"{scriptFileName}\" -o \"{outputFolder}\" -q",
                FileName = "conhost.exe"
            };
            //start process 

            Process process = new Process
            {
                StartInfo = startInfo,
                EnableRaisingEvents = true
            };

            // WaitForExit blocks until the tool ends. Its exit code is not checked, so success is
            // judged only by whether the expected output file exists.
            Logger.Info($"Starting process \"{startInfo.FileName}\" {startInfo.Arguments}");
            process.Start();
            process.WaitForExit();

            string vendor = GetPowerShellVariableValue(psadtScriptPath, "appVendor");
            string appName = GetPowerShellVariableValue(psadtScriptPath, "appName");
            string appVersion = GetPowerShellVariableValue(psadtScriptPath, "appVersion");

            // The tool names its output after the setup file without its extension, so Setup.exe
            // becomes C:\Pkg\Setup.intunewin.
            string packageOutputFilePath = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(scriptFileName) + ".intunewin");

            if (File.Exists(packageOutputFilePath))
            {
                Logger.Info($"Intunewin package created:\"{packageOutputFilePath}\"");
                // For example, vendor "Acme Corp", name "My App" and version "1.0" give
                // Acme_Corp_My_App_1.0. If the vendor is missing, "_My_App_1.0" is trimmed to
                // My_App_1.0. A missing middle value leaves a double underscore.
                string newIntunewinFileName = FormatOutput(vendor) + "_" + FormatOutput(appName) + "_" + FormatOutput(appVersion);
                //in case vendor/name/version are not specify use default filename
                newIntunewinFileName = newIntunewinFileName.TrimStart('_').TrimEnd('_');
                string newIntunewinFilePath = Path.Combine(outputFolder, newIntunewinFileName + ".intunewin");
                // An existing file with the target name is deleted first, so File.Move does not
                // fail on it.
                if (File.Exists(newIntunewinFilePath))
                    File.Delete(newIntunewinFilePath);
                File.Move(packageOutputFilePath, newIntunewinFilePath);
                OpenFileExplorerAndSelectFile(newIntunewinFilePath);

            }
            else
            {
                throw new CommandExecutionException($"Cannot find output file \"{packageOutputFilePath}\"", true);
            }
        }

        /// <summary>
        /// Takes the first match in the whole script. The name is used unescaped as a pattern.
        /// Because "." stops at a line break, the greedy group runs to the last quote on that line.
        /// So $appName = 'Foo' yields Foo.
        /// </summary>
        private static string GetPowerShellVariableValue(string scriptPath, string variableName)
        {
            // Read the PowerShell script content
            string scriptContent = File.ReadAllText(scriptPath);

            // Construct the regex pattern to extract the value of the specified variable
            string pattern = variableName + @"\s*=\s*['""](.*)['""]";

            // Match the pattern against the script content
            Match match = Regex.Match(scriptContent, pattern);

            // If a match is found, return the value; otherwise, return null
            return match.Success ? match.Groups[1].Value : null;
        }

        /// <summary>
        /// Null becomes an empty string, so a missing value adds nothing but its separator. For
        /// example, "Acme: Tools" becomes Acme_Tools.
        /// </summary>
        private static string FormatOutput(string input)
        {
            if (input == null)
                return string.Empty;

            // Define characters not allowed in NTFS filenames
            char[] illegalChars = Path.GetInvalidFileNameChars();

            // Remove illegal characters
            string sanitizedInput = new string(input.Where(c => !illegalChars.Contains(c)).ToArray());

            // Replace spaces with underscores
            return sanitizedInput.Replace(" ", "_");
        }

        /// <summary>
        /// The /select switch opens the folder with the file highlighted. The call does not wait
        /// for Explorer.
        /// </summary>
        private static void OpenFileExplorerAndSelectFile(string filePath)
        {
            // Start file explorer with the specified file selected
            Process.Start(new ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = $"/select, \"{filePath}\""
            });
        }
        /// <summary>
        /// Creates the folder, including missing parents, only when it is absent, and logs the
        /// creation.
        /// </summary>
        private void CreateFolderStructure(string path)
        {
            if (!Directory.Exists(path))
            {
                Logger.Info($"Creating \"{path}\"");
                Directory.CreateDirectory(path);
            }
        }
    }
}
