/*
 * Splits a command line into the executable it runs and that executable's arguments. It accepts
 * only executables that the build both requested and put into the package.
 * ExtractCommandExecutableAndArgs first tries the tokenizer's first token. If that is not a
 * packaged file, it falls back to rebuilding candidate paths piece by piece, which copes with
 * unquoted paths that contain spaces. Arguments found that way are cut out of the command by
 * ExtractCommandArgs once both the executable and the command are converted to MSIX paths.
 */
using System;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using System.Text.RegularExpressions;
using SelraTix.Tpw;

namespace BriroVex.Msix
{
    internal static class MsixHelpers
    {
        /// <summary>
        /// Returns what remains of command after removing the executable, or null if nothing
        /// remains. For example, executable X and command "X" -v leave " -v", which is trimmed to
        /// -v.
        /// </summary>
        internal static string ExtractCommandArgs(MsixBuildContext context, string executable, string command)
        {
            // Both the executable and the command go through the same expansion and MSIX
            // conversion, so the executable text matches how it appears in the converted command.
            executable = Environment.ExpandEnvironmentVariables(executable);
            executable = context.PathConverter.ConvertPathToMsixPath(executable);
            command = context.PathConverter.ConvertPathsInTextToMsixPaths(command);

            // This will remove the quoted executable version of the executable
            var processArgs = Regex.Replace(command, Regex.Escape("\"" + executable + "\""), string.Empty, RegexOptions.IgnoreCase);
            // If this doesnt work, we will remove the non quoted version of the executable
            if (processArgs.Length == command.Length)
            {
                // Nothing was removed, so no quoted form was present. This removes unquoted
                // occurrences with case-sensitive ordinal matching, unlike the regex above, which
                // ignores case and escapes its pattern because paths contain backslashes and dots.
                processArgs = command.Replace(executable, string.Empty);
            }

            // Trims space at the edges
            processArgs = processArgs.Trim(' ');

            // Return null if emtpy
            return processArgs != string.Empty ? processArgs : null;
        }

        internal static CommandExecutableAndArgs ExtractCommandExecutableAndArgs(MsixBuildContext context, string command)
        {
            var splittedCommand = CommandLineToArg.Convert(command);
            if (splittedCommand.IsNotEmpty())
            {
                // The first token counts as the executable only if FilesInRequest maps its
                // expanded form to a path that FilesInPackage contains.
                var executable = splittedCommand[0];
                var executableExpanded = Environment.ExpandEnvironmentVariables(executable);
                // check if the executable was actually packaged
                if (context.FilesInRequest.TryGetValue(executableExpanded, out var executableTransformed) && context.FilesInPackage.Contains(executableTransformed))
                {
                    // The remaining tokens, joined with single spaces, become the arguments.
                    var processArgs = string.Join(" ", splittedCommand.Skip(1));
                    return new CommandExecutableAndArgs(executable, executableExpanded, executableTransformed, string.Join(" ", processArgs));
                }
            }

            // Reached when the first token is not a packaged file or the command yields no tokens.
            return ExtractCommandExecutableAndArgsByPathTraverse(context, command);
        }

        private static CommandExecutableAndArgs ExtractCommandExecutableAndArgsByPathTraverse(MsixBuildContext context, string command)
        {
            // Splitting on the separator and then on spaces rebuilds the command one token at a
            // time: a segment's first token is joined with a separator and later ones with a
            // space. For C:\Program Files\App\run.exe -x, the candidates are C:, C:\Program,
            // C:\Program Files, C:\Program Files\App, C:\Program Files\App\run.exe, and then that
            // path plus -x.
            var parts = command.Split(Path.DirectorySeparatorChar);
            var possibleExe = string.Empty;
            CommandExecutableAndArgs executableAndArgs = null;
            foreach (var part in parts)
            {
                var split = part.Split(' ');
                for (var i = 0; i < split.Length; ++i)
                {
                    var token = split[i];
                    if (possibleExe.IsEmpty())
                    {
                        possibleExe = token;
                    }
                    else
                    {
                        if (i == 0)
                        {
                            possibleExe = possibleExe + Path.DirectorySeparatorChar + token;
                        }
                        else
                        {
                            possibleExe = possibleExe + ' ' + token;
                        }
                    }

                    var possibleExeExpanded = Environment.ExpandEnvironmentVariables(possibleExe);
                    // Every candidate is checked and a later match replaces an earlier one, so the
                    // longest matching prefix wins.
                    if (context.FilesInRequest.TryGetValue(possibleExeExpanded, out var filePath) && context.FilesInPackage.Contains(filePath))
                    {
                        // Arguments are cut out of the full command using the packaged path of the
                        // match.
                        var processArgs = ExtractCommandArgs(context, filePath, command);
                        executableAndArgs = new CommandExecutableAndArgs(possibleExe, possibleExeExpanded, filePath, processArgs);
                    }
                }
            }

            // Null when no candidate matched a packaged file.
            return executableAndArgs;
        }
    }

    /// <summary>
    /// Result of splitting a command: the executable as written, after environment expansion, its
    /// path in the package, and its arguments or null.
    /// </summary>
    public class CommandExecutableAndArgs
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
