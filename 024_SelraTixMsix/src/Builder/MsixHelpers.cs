/*
 * Resolves command lines and icon references from the source system against the build context. A
 * command is matched to a packaged executable from its first parsed element or, failing that, by
 * growing path prefixes piece by piece, and the rest of the command becomes the arguments. A match
 * counts only when the expanded path is a requested file whose MSIX path is already in
 * FilesInPackage. Icon references of the form path,index are parsed, and advertised Windows
 * Installer shortcuts are resolved to their target path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SelraTix.Commons;
using SelraTix.Tpw;
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Msix.Builder
{
    internal static class MsixHelpers
    {
        /// <summary>
        /// Removes the executable from the command after both are expanded and converted to MSIX
        /// paths, and returns the trimmed arguments, or null when nothing remains.
        /// </summary>
        internal static string ExtractCommandArgs(MsixBuildContext context, string executable, string command)
        {
            executable = Environment.ExpandEnvironmentVariables(executable);
            executable = context.PathConverter.ConvertPathToMsixPath(executable, false);
            command = context.PathConverter.ConvertPathsInTextToMsixPaths(command, false);
            var commandArgs = Regex.Replace(command, Regex.Escape("\"" + executable + "\""), string.Empty, RegexOptions.IgnoreCase);
            // The quoted form is tried first, ignoring case. If the length is unchanged, nothing
            // matched, so the bare executable is removed with a case-sensitive replace; for
            // example, "E" -run with executable E gives -run.
            if (commandArgs.Length == command.Length)
                commandArgs = command.Replace(executable, string.Empty);
            commandArgs = commandArgs.Trim(' ');
            return commandArgs != string.Empty ? commandArgs : null;
        }

        internal static CommandExecutableAndArgs ExtractCommandExecutableAndArgs(MsixBuildContext context, string command)
        {
            var commandArray = CommandLineToArg.Convert(command);
            if (commandArray.IsNotEmpty())
            {
                var executableUnexpanded = commandArray[0];
                var executable = Environment.ExpandEnvironmentVariables(executableUnexpanded);
                // The first element is accepted only when its expanded form is a requested file
                // already in the package; the remaining elements are joined with spaces to form
                // the arguments.
                if (context.FilesInRequest.TryGetValue(executable, out var executableTransformed) && context.FilesInPackage.Contains(executableTransformed))
                {
                    var argsExpanded = string.Join(" ", commandArray.Skip(1));
                    return new CommandExecutableAndArgs(executableUnexpanded, executable, executableTransformed, string.Join(" ", argsExpanded));
                }
            }
            return ExtractCommandExecutableAndArgsByPathTraverse(context, command);
        }

        internal static IconTarget ReadIconTarget(string iconTarget)
        {
            if (iconTarget.IsEmpty())
                return null;
            // Example: "app.exe",3 gives app.exe with index 3, and app.exe alone or app.exe,x
            // gives index 0; quotes are trimmed only from the path part.
            var shellExecuteIconTargetArray = iconTarget.Split(",".ToCharArray());
            if (shellExecuteIconTargetArray.Length != 0)
            {
                var executable = Environment.ExpandEnvironmentVariables(shellExecuteIconTargetArray[0].Trim('"'));
                var iconLocation = shellExecuteIconTargetArray.Length > 1 && shellExecuteIconTargetArray[1].IsNumeric() ? shellExecuteIconTargetArray[1].ToInt() : 0;
                return new IconTarget(executable, iconLocation);
            }

            return null;
        }

        /// <summary>
        /// This is an example of what an advertised shortcut looks like: %ProgramData%\Microsoft\Windows\Start Menu\Programs\Microsoft Office\Microsoft Office 2013.lnk
        /// </summary>
        internal static string GetAdvertisedShortcutTarget(string filePath)
        {
            // Runs the Windows Installer lookup on a new STA thread and blocks until the thread
            // sets a result; any exception gives null instead of propagating.
            var taskCompletionSource = new TaskCompletionSource<string>();
            var thread = new Thread(() =>
            {
                try
                {
                    var result = Installer.GetShortcutTarget(filePath);
                    // The shortcut gives product, feature and component codes, and
                    // ProvideComponent with NoDetection returns the component's path.
                    var returnValue = Installer.ProvideComponent(result.ProductCode, result.Feature, result.ComponentCode, InstallMode.NoDetection);
                    taskCompletionSource.SetResult(returnValue);
                }
                catch
                {
                    taskCompletionSource.SetResult(null);                    
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return taskCompletionSource.Task.Result;
        }

        /// <summary>
        /// Tries every prefix of the command so that paths with spaces can match; each later match
        /// overwrites the earlier one, so the longest matching prefix wins, and null is returned
        /// when none matches.
        /// </summary>
        private static CommandExecutableAndArgs ExtractCommandExecutableAndArgsByPathTraverse(MsixBuildContext context, string command)
        {
            // combination search, including tracking spaces, because there's a file you can execute from path with spaces
            var commandSplit = command.Split(Path.DirectorySeparatorChar);
            var currentPath = string.Empty;
            CommandExecutableAndArgs commandExecutableAndArgs = null;
            foreach (var subCommand in commandSplit)
            {
                var spaceSplit = subCommand.Split(' ');
                for (var i = 0; i < spaceSplit.Length; i++)
                {
                    var subCommandItem = spaceSplit[i];
                    // Example: C:\Program Files\App\a.exe -x is tried as C:, C:\Program,
                    // C:\Program Files, C:\Program Files\App, C:\Program Files\App\a.exe, and then
                    // the whole command.
                    if (currentPath.IsEmpty())
                        currentPath = subCommandItem;
                    else if (i == 0)
                        currentPath += Path.DirectorySeparatorChar + subCommandItem;
                    else
                        currentPath += " " + subCommandItem;
                    var currentPathExpanded = Environment.ExpandEnvironmentVariables(currentPath);
                    if (context.FilesInRequest.TryGetValue(currentPathExpanded, out var executableTransformed) && context.FilesInPackage.Contains(executableTransformed))
                    {
                        // The arguments come from removing the matched executable's MSIX path from
                        // the full command.
                        var commandArgs = ExtractCommandArgs(context, executableTransformed, command);
                        commandExecutableAndArgs = new CommandExecutableAndArgs(currentPath, currentPathExpanded, executableTransformed, commandArgs);
                    }
                }
            }

            return commandExecutableAndArgs;
        }

        private static readonly IDictionary<string, string> NumbersToText = new Dictionary<string, string>
        {
            {"0" , "zero"},
            {"1" , "one"},
            {"2" , "two"},
            {"3" , "three"},
            {"4" , "four"},
            {"5" , "five"},
            {"6" , "six"},
            {"7" , "seven"},
            {"8" , "eight"},
            {"9" , "nine"}
        };
    }

    /// <summary>
    /// Result of resolving a command: the executable as written, expanded and as an MSIX path, plus
    /// arguments that may be null.
    /// </summary>
    internal class CommandExecutableAndArgs
    {
        public CommandExecutableAndArgs(string executable, string executableExpanded, string executableTransformed, string args)
        {
            Executable = executable;
            ExecutableExpanded = executableExpanded;
            ExecutableTransformed = executableTransformed;
            Args = args;
        }

        public string Executable { get; }

        public string ExecutableExpanded { get; }

        public string ExecutableTransformed { get; }

        public string Args { get; }
    }
}
