/*
 * Signals a failed command and carries a RequiresLogging flag, which the constructor sets to true
 * and callers may clear afterwards.
 */
using System;

namespace SelraTix.GalbeRio.Exe
{
    internal class CommandExecutionException : Exception
    {
        public CommandExecutionException(string message) : base(message)
        {
            RequiresLogging = true;
        }

        public bool RequiresLogging { get; set; }
    }
}
