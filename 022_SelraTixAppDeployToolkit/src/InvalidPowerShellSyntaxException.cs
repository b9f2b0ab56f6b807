/*
 * Exception that carries PowerShell parser errors. Its message lists each non-null error on its
 * own line, as - Line L, Column C: message, or as - message when the error has no extent. A null
 * or empty error list gives a generic message.
 */
using System;
using System.Linq;
using System.Management.Automation.Language;
using System.Text;

namespace SelraTix.AppDeployToolkit;

public class InvalidPowerShellSyntaxException : Exception
{
    public InvalidPowerShellSyntaxException(ParseError[]? parseErrors)
        : base(BuildMessage(parseErrors))
    {
        // Null input becomes an empty array, so ParseErrors is never null.
        ParseErrors = parseErrors ?? [];
    }

    public ParseError[] ParseErrors { get; }

    private static String BuildMessage(ParseError[]? parseErrors)
    {
        if (parseErrors == null || parseErrors.Length == 0)
        {
            return "Script contains PowerShell syntax errors.";
        }

        var messageBuilder = new StringBuilder();
        foreach (ParseError error in parseErrors.Where(error => error != null))
        {
            if (error.Extent is { } extent)
            {
                messageBuilder.Append("- Line ")
                    .Append(extent.StartLineNumber)
                    .Append(", Column ")
                    .Append(extent.StartColumnNumber)
                    .Append(": ");
            }
            else
            {
                messageBuilder.Append("- ");
            }

            messageBuilder.AppendLine(error.Message);
        }

        return messageBuilder.ToString().TrimEnd();
    }
}
