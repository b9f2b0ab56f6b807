/*
 * Runs work on the thread pool and shows a progress dialog only if the work outlasts a
 * configurable delay. ExecuteAction starts the work and a delay timer together, lets
 * ShowProgressDialog open the dialog once the delay ends, and closes the dialog in a finally
 * block. A one-slot semaphore serializes showing, closing and the message and progress setters,
 * which all share the controller field. SetDelay, ShowProgressImmediately and
 * WaitProgressWithBlocking must be called before ExecuteAction to take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SelraTix.Commons;

namespace SelraTix.Presentation
{
    public class WorkerWithProgressDialog
    {
        /// <summary>
        /// Delay in milliseconds before the dialog may appear; zero makes ExecuteAction await the
        /// show before it waits on the work.
        /// </summary>
        private int waitMilisBeforeShowingAnimation = 500;
        MahApps.Metro.Controls.Dialogs.ProgressDialogController progressDialogController;
        /// <summary>
        /// A count of one keeps show, close and the setters from interleaving on the shared fields.
        /// </summary>
        private readonly SemaphoreSlim locker = new(1);
        /// <summary>
        /// Message and progress are stored, so values set before the dialog opens are applied when
        /// it does.
        /// </summary>
        private string message;
        private double progress;
        private IEnumerable<Window> visibleWindows;
        private bool waitProgressWithBlocking = false;

        public async Task ExecuteAction(Action action, CancellationTokenSource cancellationTokenSource = null)
        {
            try
            {
                // Both tasks start together; with the default 500 ms, work that finishes in 300 ms
                // completes first, so no dialog is ever shown.
                var delayTask = Task.Delay(waitMilisBeforeShowingAnimation);
                var actionTask = Task.Run(() =>
                {
                    action();
                });

                if (waitMilisBeforeShowingAnimation == 0)
                {
                    await ShowProgressDialog(delayTask, actionTask, cancellationTokenSource);
                }
                else
                {
                    // Not awaited, so the dialog opens in the background only if the work is still
                    // running when the delay ends.
                    ShowProgressDialog(delayTask, actionTask, cancellationTokenSource);
                }

                if (waitMilisBeforeShowingAnimation > 0 && waitProgressWithBlocking)
                {
                    // Blocks the calling thread: with a 500 ms delay and 2 s of work the caller
                    // waits 500 ms, and with 200 ms of work it waits 200 ms.
                    Task.WaitAny(delayTask, actionTask);
                }

                // Any exception from the action surfaces here, and the finally block still closes
                // the dialog.
                await actionTask;
            }
            finally
            {
                await CloseProgressDialog();
            }
        }

        public async Task<T> ExecuteAction<T>(Func<T> action)
        {
            try
            {
                var delayTask = Task.Delay(waitMilisBeforeShowingAnimation);
                var actionTask = Task.Run(() =>
                {
                    return action();
                });

                if (waitMilisBeforeShowingAnimation == 0)
                {
                    await ShowProgressDialog(delayTask, actionTask);
                }
                else
                {
                    ShowProgressDialog(delayTask, actionTask);

                }

                if (waitMilisBeforeShowingAnimation > 0 && waitProgressWithBlocking)
                {
                    Task.WaitAny(delayTask, actionTask);
                }
                return await actionTask;
            }
            finally
            {
                await CloseProgressDialog();
            }
        }

        public async Task ExecuteAction(Action<CancellationToken> action)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            // Passing the token source links the dialog's Canceled event to the token the action
            // receives, and the action has to check that token to stop.
            await ExecuteAction(() =>
            {
                action(cancellationToken);
            }, cancellationTokenSource);
        }

        private async Task ShowProgressDialog(Task delayTask, Task actionTask, CancellationTokenSource cancellationTokenSource = null)
        {
            await delayTask;
            await locker.WaitAsync();

            // This is checked under the lock, so a show that runs after the work has finished
            // opens nothing, even if CloseProgressDialog has already run.
            if (!actionTask.IsCompleted)
            {
                // Inside a modal loop with a MetroWindow active, the dialog attaches to that
                // window, which is excluded from hiding along with the main window.
                if (System.Windows.Interop.ComponentDispatcher.IsThreadModal && WindowManager.GetActiveWindow() is MahApps.Metro.Controls.MetroWindow)
                {
                    visibleWindows = WindowManager.GetVisibleWindows()
                        .OfType<MahApps.Metro.Controls.MetroWindow>()
                        .Except(WindowManager.GetMainWindow())
                        .Except(WindowManager.GetActiveWindow())
                        .ToList();
                    visibleWindows.ForEach(x => x.Hide());
                    progressDialogController = await WindowManager.ShowProgressAsync(
                        (MahApps.Metro.Controls.MetroWindow)WindowManager.GetActiveWindow(),
                        string.Empty,
                        message,
                        cancellationTokenSource != null
                    );
                }
                else
                {
                    // Otherwise the dialog attaches to the main window, and every other visible
                    // MetroWindow is hidden.
                    visibleWindows = WindowManager.GetVisibleWindows()
                        .OfType<MahApps.Metro.Controls.MetroWindow>()
                        .Except(WindowManager.GetMainWindow())
                        .ToList();
                    visibleWindows.ForEach(x => x.Hide());

                    progressDialogController = await WindowManager.ShowProgressAsync(
                        (MahApps.Metro.Controls.MetroWindow)WindowManager.GetMainWindow(),
                        string.Empty,
                        message,
                        cancellationTokenSource != null
                    );
                }

                // Applies the message and progress that were stored before the controller existed.
                progressDialogController.SetMessage(message);
                progressDialogController.SetProgress(progress);
                progressDialogController.SetIndeterminate();
                if (cancellationTokenSource != null)
                {
                    progressDialogController.Canceled += (object o, EventArgs e) => { cancellationTokenSource.Cancel(); };
                }
            }
            _ = locker.Release();
        }

        private async Task CloseProgressDialog()
        {
            await locker.WaitAsync();

            if (progressDialogController != null)
            {
                await progressDialogController.CloseAsync();
                progressDialogController = null;
                visibleWindows?.ForEach(x => x.Show());
            }

            _ = locker.Release();
        }

        public void SetMessage(string message)
        {
            // This is a blocking wait, so a call made from the action waits while a show or close
            // holds the lock.
            locker.Wait();
            this.message = message;
            progressDialogController?.SetMessage(message);
            _ = locker.Release();
        }

        public void SetProgress(double progress)
        {
            locker.Wait();
            this.progress = progress;
            progressDialogController?.SetProgress(progress);
            _ = locker.Release();
        }

        public void ShowProgressImmediately()
        {
            this.waitMilisBeforeShowingAnimation = 0;
        }

        public void SetDelay(int miliseconds)
        {
            this.waitMilisBeforeShowingAnimation = miliseconds;
        }

        public void WaitProgressWithBlocking()
        {
            waitProgressWithBlocking = true;
        }

        public void SetIndeterminate()
        {
            // Takes no lock and is not stored, so it has an effect only while a dialog is open.
            progressDialogController?.SetIndeterminate();
        }
    }
}
