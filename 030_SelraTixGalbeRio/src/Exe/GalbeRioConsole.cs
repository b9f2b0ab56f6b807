/*
 * Writes the command-line tool's console output. Two static flags, message format and verbosity,
 * are set from Program.Main and read by every write. WriteLine is the central path: it drops Debug
 * messages unless verbose is on, then picks a color, a stream and a severity label. It can write a
 * "galberio: <severity>:" prefix before the message. The separator and error writers route through
 * WriteLine. WriteExecutionStatus writes to standard output directly. IsVirtualTerminalEnabled
 * reads the Windows console mode through kernel32.
 */
using SelraTix.Commons;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SelraTix.GalbeRio.Exe
{
    internal static class GalbeRioConsole
    {
        /// <summary>
        /// Bit flag in the console mode word, tested in IsVirtualTerminalEnabled.
        /// </summary>
        private const uint ENABLE_VIRTUAL_TERMINAL_PROCESSING = 0x0004;
        private const int STD_OUTPUT_HANDLE = -11;

        /// <summary>
        /// Process-wide static flags; both default to false until the Use methods set them.
        /// </summary>
        private static bool _useMsBuildMessageFormat;
        private static bool _verbose;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GetStdHandle(int nStdHandle);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetConsoleMode(IntPtr hConsoleHandle, out uint lpMode);

        public static bool IsUseMsBuildMessageFormat => _useMsBuildMessageFormat;
        public static bool IsVerbose => _verbose;

        /// <summary>
        /// Enable different message format, especially for supporting VS Code Task Problem Matcher
        /// see https://code.visualstudio.com/docs/editor/tasks#_defining-a-problem-matcher
        /// </summary>
        internal static void UseMsBuildMessageFormat(bool use = true)
        {
            _useMsBuildMessageFormat = use;
        }

        /// <summary>
        /// Enable verbose mode
        /// </summary>
        internal static void UseVerbose(bool verbose = true)
        {
            _verbose = verbose;
        }

        internal static void WriteSeparatorLine(string message = "")
        {
            // A label is wrapped in brackets and uppercased; an empty message gives a line of
            // dashes only.
            string text = message.IsNotEmpty() ? ("[ " + message + " ]").ToUpper() : string.Empty;

            // The total width is 70 characters. For "Build", the text "[ BUILD ]" is 9 long, so
            // the count is 61: 30 dashes each side plus 1 remainder. The bracketed text must stay
            // within 70 characters. A longer one makes the count negative, and new string rejects
            // that with an exception.
            var symbol_count = 70 - text.Length;
            var symbol_left_count = symbol_count / 2;
            var symbol_remainder_count = symbol_count % 2;

            StringBuilder sb = new StringBuilder();
            sb.Append(new string('-', symbol_left_count));
            // The odd remainder dash goes on the left, so the line always totals exactly 70
            // characters.
            sb.Append(new string('-', symbol_remainder_count));
            sb.Append(text);
            sb.Append(new string('-', symbol_left_count));

            // This goes through WriteLine at Info, so the line also gets the prefix in MSBuild
            // format mode.
            WriteLine(sb.ToString());
        }

        internal static void WriteError(string error)
        {
            WriteLine(error, severity: ProgressCallback.MessageSeverity.Error);
        }

        /// <summary>
        /// Verbose mode prints ToString, which includes the stack trace and inner exceptions;
        /// otherwise only Message is printed.
        /// </summary>
        internal static void WriteError(Exception ex)
        {
            if (_verbose)
                WriteLine(ex.ToString(), severity: ProgressCallback.MessageSeverity.Error);
            else
                WriteLine(ex.Message, severity: ProgressCallback.MessageSeverity.Error);
        }

        internal static void WriteLine(string message, ProgressCallback.MessageSeverity severity = ProgressCallback.MessageSeverity.Info, ConsoleColor? textColor = null)
        {
            // Debug messages appear only in verbose mode, and then they share the "info" label and
            // color.
            if (severity == ProgressCallback.MessageSeverity.Debug && !_verbose)
                return;

            ConsoleColor seveirtyTextColor;
            string severityDisplayText;
            System.IO.TextWriter console;
            switch (severity)
            {
                case ProgressCallback.MessageSeverity.Debug:
                case ProgressCallback.MessageSeverity.Info:

                    seveirtyTextColor = ConsoleColor.Blue;
                    console = Console.Out;
                    severityDisplayText = "info";
                    break;
                case ProgressCallback.MessageSeverity.Warning:
                    seveirtyTextColor = ConsoleColor.Yellow;
                    console = Console.Out;
                    severityDisplayText = "warning";
                    break;
                case ProgressCallback.MessageSeverity.Error:
                    seveirtyTextColor = ConsoleColor.Red;
                    // Only errors go to standard error; every other severity goes to standard
                    // output.
                    console = Console.Error;
                    severityDisplayText = "error";
                    break;
                // An unlisted severity keeps the current color and an empty label, which gives the
                // prefix "galberio: :".
                default:
                    seveirtyTextColor = Console.ForegroundColor;
                    console = Console.Out;
                    severityDisplayText = string.Empty;
                    break;
            }

            // The prefix reads "galberio: <severity>:" so an editor problem matcher can read the
            // severity. Only the prefix is colored.
            if (_useMsBuildMessageFormat)
            {
                Console.ForegroundColor = seveirtyTextColor;

                console.Write("galberio: " + severityDisplayText + ":");

                Console.ResetColor();
                console.Write(" ");
            }

            // textColor colors only the message text. ResetColor afterwards stops the color
            // carrying into later output.
            if (textColor.HasValue)
            {
                Console.ForegroundColor = textColor.Value;
                console.WriteLine(message);
                Console.ResetColor();
            }
            else
                console.WriteLine(message);
        }

        /// <summary>
        /// This bypasses WriteLine, so even a failed status goes to standard output with a fixed
        /// info prefix.
        /// </summary>
        internal static void WriteExecutionStatus(bool hasErrors, bool hasWarnings)
        {
            if (_useMsBuildMessageFormat)
            {
                Console.ForegroundColor = ConsoleColor.Blue;
                Console.Write("galberio: info: ");
                Console.ResetColor();
            }

            Console.Write("Status: ");
            if (hasErrors)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("FAILED");
            }
            else if (hasWarnings)
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine("SUCCESS WITH WARNINGS");
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("SUCCESS");
            }
            // One reset after all branches restores the color set by whichever status was written.
            Console.ResetColor();
        }

        /// <summary>
        /// See https://learn.microsoft.com/en-us/windows/console/console-virtual-terminal-sequences
        /// </summary>
        internal static bool IsVirtualTerminalEnabled()
        {
            // A zero handle or a failed GetConsoleMode call, for example when output is
            // redirected, counts as not enabled. Outside Windows the console mode cannot be read
            // (there is no kernel32), which counts the same.
            if (!OperatingSystem.IsWindows())
                return false;

            // -11 is the Windows identifier for standard output.
            var handle = GetStdHandle(STD_OUTPUT_HANDLE);
            if (handle == IntPtr.Zero)
                return false;

            if (GetConsoleMode(handle, out var mode))
            {
                // True only when the virtual-terminal bit is set in the returned mode.
                return (mode & ENABLE_VIRTUAL_TERMINAL_PROCESSING) != 0;
            }

            return false;
        }

        internal static void WriteGalberioASCIIArt()
        {
            Console.WriteLine(
@"___  _________ ______  _____  _   _ 
|  \/  || ___ \|  _  \|  ___|| | | |
| .  . || |_/ /| | | || |__  | | | |
| |\/| ||  __/ | | | ||  __| | | | |
| |  | || |    | |/ / | |___ \ \_/ /
\_|  |_/\_|    |___/  \____/  \___/ 
"
            );
        }
    }
}
