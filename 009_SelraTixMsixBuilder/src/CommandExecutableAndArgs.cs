/*
 * Holds a command line split into its executable, in raw, expanded and transformed forms, plus its
 * arguments. The expanded form is used to read the file on disk, and the transformed form to match
 * manifest applications.
 */
namespace SelraTix.Msix.Builder
{
    internal class CommandExecutableAndArgs
    {
        public CommandExecutableAndArgs(
            string executable,
            string executableExpanded,
            string executableTransformed,
            string args)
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
