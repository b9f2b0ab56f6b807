/*
 * Turns an exception from anywhere in the application into a dialog and, for database and
 * unclassified failures, a follow-up action. Handle first strips TargetInvocationException and
 * AggregateException wrappers, then picks one branch by exception type. Known application errors
 * show their own text, Azure request failures show a shortened text, and missing cab files open a
 * window that lists them. Database and unknown errors let the user recover, save then exit, or
 * exit. Recover runs inside a progress dialog and publishes a DatabaseRefreshedEvent so listeners
 * reload. Both exit paths end the process with code 1.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Exceptions;
using SelraTix.Events;
using SelraTix.Signature;
using SelraTix.Templates;
using SelraTix.ViewModels;
using Azure.Identity;
using Azure;
using System.Linq;

namespace SelraTix.Services;


public class ExceptionHandler : IExceptionHandler
{
    public async Task Handle(Exception e)
    {
        // Nested wrappers, such as an AggregateException holding a TargetInvocationException,
        // reduce to the first exception that is neither. If a wrapper has no inner exception, e
        // becomes null; a null value fails every type test below and reaches the generic dialog at
        // the end.
        e = Unwrap(e);

        // These types carry a message meant for the user, so it is shown unchanged and no further
        // action follows.
        if (e is AppRuntimeException || e is DatabaseException || e is TemplateException || e is ICEValidationFailedException || e is SigningException || e is AuthenticationFailedException)
        {
            await Presentation.WindowManager.ShowMessageAsync(e.Message);
        }
        else
        {
            if (e is RequestFailedException rfe)
            {
                string message;
                // A 403 from the signing service gets a fixed explanation about permissions or
                // wrong names instead of the service's own text.
                if (rfe.Status == 403)
                {
                    message = "Azure Artifact Signing failed. The authenticated user does not have the required permissions under the provided account name and certificate profile name, or the account name or certificate profile name is incorrect.";
                }
                else
                {
                    // The split uses each character of Environment.NewLine as a separator, and
                    // RemoveEmptyEntries drops the empty piece between a CR and an LF. A null
                    // Message leaves lines null.
                    var lines = rfe.Message?.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    // Only the first two non-empty lines are kept; a five-line service message
                    // becomes its first two lines joined by a newline. A single-line or null
                    // message is passed through as is.
                    message = lines != null && lines.Length > 1 ? string.Join(Environment.NewLine, lines.Take(2)) : rfe.Message;
                }
                await Presentation.WindowManager.ShowMessageAsync(message);
            }
            else if (e is CabBuildFilesNotFoundException)
            {
                var ae = (e as CabBuildFilesNotFoundException);
                // The view model is attached to a new window first, then filled with the missing
                // paths from ae.MissingFiles and shown modally, instead of using a single message
                // dialog.
                var viewModel = new MultiErrorMessageViewModel();
                Presentation.WindowManager.CreateWindow<Presentation.Views.MultiErrorMessageWindow>(viewModel);
                viewModel.Title = "Missing Files";
                viewModel.ColumnHeader = "PATH";
                viewModel.Errors = ae.MissingFiles;
                viewModel.ShowModalWindow();
            }
            else if (e is IOException || e is UnauthorizedAccessException ||
                     e is ExtractFilesException)
            {
                // Each \n becomes a space so the text reads as one line in the dialog.
                await Presentation.WindowManager.ShowMessageAsync(e.Message.Replace("\n", " "));
            }
            else if (e is RecoveredDatabaseCommitException && e.InnerException != null)
            {
                // Only the inner exception's text is shown. A RecoveredDatabaseCommitException
                // without an inner exception skips this branch and falls through to the later
                // checks.
                await Presentation.WindowManager.ShowMessageAsync(e.InnerException.Message.Replace("\n", " "));
            }
            else if (e is RecoverableDatabaseException)
            {
                await Presentation.WindowManager.ShowMessageAsync(
                    "Unexpected database error occurred while performing last operation. If problem continues to persist, please contact support@vendor.example");
                // refreshDb is false here, so Database.Refresh is not called; only the refresh
                // event is published.
                await Recover();
            }
            else if (e is UnrecoverableDatabaseException)
            {
                var result = await Presentation.WindowManager.ShowMessageAsync(
                    "Unrecoverable database error occurred while performing last operation. Application will exit. If problem continues to persist, please contact support@vendor.example",
                    MessageDialogStyle.AffirmativeAndNegative,
                    new MetroDialogSettings { AffirmativeButtonText = "Try Save & Exit", NegativeButtonText = "Exit" });
                // Either button ends the process; Affirmative first attempts a save.
                if (result == MessageDialogResult.Affirmative)
                {
                    TrySaveAndExit();
                }
                else
                {
                    Exit();
                }
            }
            else
            {
                var result = await Presentation.WindowManager.ShowMessageAsync(
                    "Unexpected internal system error occurred while performing last operation. Please select next action. If problem continues to persist, please contact support@vendor.example",
                    MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary,
                    new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "Recover", NegativeButtonText = "Try Save & Exit",
                        FirstAuxiliaryButtonText = "Exit"
                    });

                // Affirmative recovers with a database refresh and Negative saves then exits. Any
                // other result, including the auxiliary Exit button, leads to a plain exit.
                if (result == MessageDialogResult.Affirmative)
                {
                    await Recover(true);
                }
                else if (result == MessageDialogResult.Negative)
                {
                    TrySaveAndExit();
                }
                else
                {
                    Exit();
                }
            }
        }
    }

    /// <summary>
    /// Shows an indeterminate progress dialog immediately and runs the work through ExecuteAction.
    /// When refreshDb is true the database is refreshed first, so DatabaseRefreshedEvent is
    /// published only after the refresh has finished.
    /// </summary>
    private async Task Recover(bool refreshDb = false)
    {
        var workerWithProgressDialog = new Presentation.WorkerWithProgressDialog();
        workerWithProgressDialog.SetIndeterminate();
        workerWithProgressDialog.ShowProgressImmediately();
        workerWithProgressDialog.SetMessage("Recovering...");

        await workerWithProgressDialog.ExecuteAction(() =>
        {
            if (refreshDb)
            {
                MsiDatabaseManager.GetDatabase().Refresh(true);
            }

            DependencyManager.Find<ApplicationEventManager>()
                .PublishEvent(new DatabaseRefreshedEvent());
        });
    }

    /// <summary>
    /// Save may throw, but the finally block still calls Environment.Exit(1), so a failed save
    /// never leaves the application running.
    /// </summary>
    private void TrySaveAndExit()
    {
        try
        {
            MsiDatabaseManager.GetDatabase().Save();
        }
        finally
        {
            Environment.Exit(1);
        }
    }

    private void Exit()
    {
        Environment.Exit(1);
    }

    /// <summary>
    /// For an AggregateException, InnerException is only its first inner exception, so any others
    /// are not examined. The loop stops at the first exception that is not a wrapper, or at null.
    /// </summary>
    private Exception Unwrap(Exception ex)
    {
        while (ex != null && 
               (ex is TargetInvocationException || ex is AggregateException))
            ex = ex.InnerException;
        return ex;
    }
}
