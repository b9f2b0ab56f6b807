/*
 * Error for a failed command run that carries a WaitOnError flag. The flag is true unless false is
 * passed, and this class only stores it for the catcher.
 */
using System;

namespace SelraTix.CLBase
{
    public class CommandExecutionException : Exception
    {
        public CommandExecutionException(string message, bool waitOnError = true) 
            : base(message)
        {
            WaitOnError = waitOnError;
        }

        public CommandExecutionException(string message, Exception e, bool waitOnError = true)
            : base(message, e)
        {
            WaitOnError = waitOnError;
        }

        public bool WaitOnError { get; }
    }
}
