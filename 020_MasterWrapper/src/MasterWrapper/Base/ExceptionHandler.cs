/*
 * Turns an exception into a message for an error dialog: it applies Unwrap, picks the text by
 * exception type, logs the result, then gets the dialog manager from the default Ioc container and
 * awaits the dialog. Application, database, signing and authentication exceptions show their own
 * message. Request failures are shortened. I/O and access errors are flattened onto one line. Any
 * other exception gets a fixed generic text.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.Commons;
using SelraTix.Database.Exceptions;
using SelraTix.Logging;
using SelraTix.Signature;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Azure;
using Azure.Identity;

namespace MasterWrapper.Base;

public class ExceptionHandler : IExceptionHandler
{
    public async Task Handle(System.Exception e)
    {
        // The type checks and the log entry below use the value Unwrap returns, not the exception
        // that was passed in.
        e = e.Unwrap();

        string errorMsg;

        // Messages of these types are shown unchanged.
        if (e is AppRuntimeException
            || e is DatabaseException
            || e is SigningException
            || e is AuthenticationFailedException)
        {
            errorMsg = e.Message;
        }
        else if (e is RequestFailedException reqFailed)
        {
            // A 403 status gets a fixed permission explanation instead of the service's own text.
            if (reqFailed.Status == 403)
            {
                errorMsg = "Azure Artifact Signing failed. The authenticated user does not have the required permissions under the provided account name and certificate profile name, or the account name or certificate profile name is incorrect.";
            }
            else
            {
                // Splitting on each newline character and dropping empty pieces keeps only real
                // lines. For example, "A\r\n\r\nB\r\nC" becomes A, B and C, and the dialog shows
                // "A" and "B" on two lines.
                var msgLines = reqFailed.Message?.Split(System.Environment.NewLine.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

                if (msgLines is not null && msgLines.Length > 1)
                {
                    errorMsg = string.Join(System.Environment.NewLine, msgLines.Take(2));
                }
                else
                {
                    errorMsg = reqFailed.Message;
                }
            }
        }
        else if (e is IOException || e is UnauthorizedAccessException)
        {
            // Each \n becomes a space, so a two-line message reads as one line.
            errorMsg = e.Message.Replace("\n", " ");
        }
        else
        {
            errorMsg = "Unexpected internal system error occurred while performing last operation. If problem continues to persist, please contact support@product.example";
        }

        // The log keeps the full message and exception even when the dialog shows the generic
        // text.
        Logger.Error($"Internal system error: {e.Message}", e);

        // An IDialogManager must be registered in the default container; the ! only silences the
        // null warning.
        var dialogManager = Ioc.Default.GetService<IDialogManager>()!;

        await dialogManager.ShowErrorAsync(errorMsg);
    }
}
