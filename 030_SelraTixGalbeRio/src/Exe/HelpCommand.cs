/*
 * Prints the command-line usage text in a fixed order: a summary of commands, then usage,
 * arguments, options and an example for activate and build, then the global options, and finally
 * the location of the local documentation page. Execute writes every line through GalbeRioConsole
 * at the same LOW severity, so moving a call moves that line in the printed help. GetDocsLocation
 * builds the documentation path beside the entry executable and, when the console reports virtual
 * terminal support, wraps it as a clickable terminal hyperlink.
 */
using System.IO;
using System.Reflection;
using SelraTix.CLBase;
using SelraTix.Commons;

namespace SelraTix.GalbeRio.Exe
{
    internal class HelpCommand : CLCommand
    {
        /// <summary>
        /// The names this command answers to. string.Empty is listed with the help flags, so an
        /// empty command name maps here too. The summary line printed below lists the same flags,
        /// so the two must change together.
        /// </summary>
        public override string[] Commands => [string.Empty, "/?", "-?", "/h", "-h", "--help", "help"];

        /// <summary>
        /// Ignores args, so the output is the same whatever is passed. Each string.Empty line
        /// prints a blank line that separates the sections.
        /// </summary>
        public override void Execute(string[] args)
        {
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("Usage: galberio [command] [args] [options]", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("Available commands:", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("  activate                 Activates GALBERIO license.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("  build                    Builds GALBERIO package from provided package JSON file.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("  help|/?|-?|/h|-h|--help  Outputs help.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("  version|--version        Outputs GALBERIO version.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);

            // activate
            GalbeRioConsole.WriteLine("\"activate\" command:", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("  Usage:", ProgressCallback.MessageSeverity.LOW);
            // Square brackets mark the placeholders here, and the Args block below states which of
            // them are required, so the two blocks must be kept in step when arguments change.
            GalbeRioConsole.WriteLine("    galberio activate [license-key] [--all-users]", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);

            GalbeRioConsole.WriteLine("  Args:", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("    license-key | required | License key string.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);

            GalbeRioConsole.WriteLine("  Options:", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("    --all-users | optional | Activates license for all users by storing license file next to executable.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);

            GalbeRioConsole.WriteLine("  Example:", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("    galberio activate eyJhbGciOiJIUzI1NiIsInR5cCI6IkpXVCJ9 -all-users", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);

            // build
            GalbeRioConsole.WriteLine("\"build\" command:", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("  Usage:", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("    galberio build [path-to-package-json]", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);

            GalbeRioConsole.WriteLine("  Args:", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("    path-to-package-json | required | Path to GALBERIO package JSON file.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);

            GalbeRioConsole.WriteLine("  Options:", ProgressCallback.MessageSeverity.LOW);
            // Each option is printed as a header line with the flag and its value placeholder,
            // followed by indented explanation lines, each written by its own WriteLine call.
            GalbeRioConsole.WriteLine("    --working-dir <WORKING_DIR> | optional", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("        Changes location of the working directory during build.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("        All relative source paths in the package will be specified based", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("        on the provided working directory.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);

            // The printed rules describe the expected property form: "$." prefix, "=" between key
            // and value, whitespace between pairs, and double quotes around values that contain
            // spaces. For example, $.version=1.0.0 creates or overrides the property version with
            // the value 1.0.0.
            GalbeRioConsole.WriteLine("    --properties <$.propertyName=value> | optional", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("        Creates a new property that can be referenced in the package JSON file", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("        or overrides value of an existing JSON property in the package schema.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("        All properties must start with the \"$.\" prefix and be separated by whitespace.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("        All properties must be defined in key-value pairs separated by \"=\" character.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("        If a property value contains whitespace, the value must be enclosed in double quotes.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);

            GalbeRioConsole.WriteLine("  Example:", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("    galberio build \"C:\\my-package.json\" --properties $.version=1.0.0 $.platform=x86.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);

            // Global options
            GalbeRioConsole.WriteLine("Global options:", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("  --verbose", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("      Enables verbose mode.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);

            // According to this text the MSBuild format is already on for activate and build, so
            // the option matters there only when passed as false.
            GalbeRioConsole.WriteLine("  --use-msbuild-message-format <true|false> ", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("      Enables MSBuild message format. This option is enabled by default for \"activate\" and \"build\" commands.", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine("      https://learn.microsoft.com/en-us/visualstudio/msbuild/msbuild-diagnostic-format-for-tasks", ProgressCallback.MessageSeverity.LOW);
            GalbeRioConsole.WriteLine(string.Empty, ProgressCallback.MessageSeverity.LOW);

            GalbeRioConsole.WriteLine("For more information, please refer to the GALBERIO documentation located at:", ProgressCallback.MessageSeverity.LOW);

            // The ?? "" keeps WriteLine from receiving null. On a virtual terminal, the printed
            // value holds escape sequences around the path rather than the bare path.
            GalbeRioConsole.WriteLine(GetDocsLocation() ?? "", ProgressCallback.MessageSeverity.LOW);
        }

        /// <summary>
        /// Resolves documentation.html in the entry assembly's directory. For example, an
        /// executable at C:\Tools\galberio.exe gives C:\Tools\documentation.html, so the page must
        /// ship beside the executable.
        /// </summary>
        private static string GetDocsLocation()
        {
            var docLocation = Path.Combine(
                Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                "documentation.html");

            // Hyperlink escapes are emitted only when the console reports virtual terminal
            // processing. Otherwise the plain path is returned, so consoles without that support
            // show no raw control characters.
            if (GalbeRioConsole.IsVirtualTerminalEnabled())
            {
                // OSC 8 terminal hyperlink: ESC ]8;; followed by the path sets the link target,
                // BEL ends it, the path is repeated as the visible text, and an empty ESC ]8;; BEL
                // closes the link.
                return $"\x1b]8;;{docLocation}\x07{docLocation}\x1b]8;;\x07";
            }

            return docLocation;
        }
    }
}
