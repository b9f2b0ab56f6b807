/*
 * Exception thrown when starting the language server fails at the process, session file or pipe
 * step.
 */
namespace MasterWrapper.UI.PowerShell;

internal class PowershellLanguageServerException : Exception
{
    public PowershellLanguageServerException(string message) : base(message)
    {
    }

    public PowershellLanguageServerException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
