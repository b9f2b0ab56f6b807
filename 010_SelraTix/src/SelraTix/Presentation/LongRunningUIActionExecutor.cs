/*
 * Runs an asynchronous action and shows a MahApps progress dialog only if the action is still
 * running after a delay, 500 ms by default. Callers configure the executor fluently before
 * ExecuteAction, and the action receives the executor so it can call SetMessage and SetProgress. A
 * semaphore serializes showing, closing and updating the dialog. Values set before the dialog
 * exists are stored and applied when it opens. Other visible MetroWindows are hidden while the
 * dialog shows and restored when it closes.
 */
namespace SelraTix.Presentation
{
    using MahApps.Metro.Controls.Dialogs;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Interop;
    using SelraTix.Commons;
    using System.Threading;

    public class LongRunningUIActionExecutor
    {
        private MahApps.Metro.Controls.Dialogs.ProgressDialogController progressDialogController;
        private string message;
        private double progress;
        private IEnumerable<Window> visibleWindows;
        private bool asNewTask;
        private int waitMilisBeforeShowingAnimation = 500;
        /// <summary>
        /// Its initial count of 1 makes it an async mutex around the dialog controller and the
        /// stored message and progress.
        /// </summary>
        private readonly SemaphoreSlim locker = new SemaphoreSlim(1);

        private LongRunningUIActionExecutor() { }

        public static LongRunningUIActionExecutor Create()
        {
            return new LongRunningUIActionExecutor();
        }

        public async Task<T> ExecuteAction<T>(Func<LongRunningUIActionExecutor, Task<T>> action)
        {
            try
            {
                Task<T> actionTask;
                if (asNewTask)
                {
                    // On the thread pool, the action's synchronous start no longer runs on the
                    // caller's thread before the delay timer is created.
                    actionTask = Task.Run(() => action(this));
                }
                else
                {
                    actionTask = action(this);
                }

                // The delay starts after the action has begun, so with the default a 400 ms action
                // never shows a dialog.
                var delayTask = Task.Delay(waitMilisBeforeShowingAnimation);
                await ShowProgressDialog(delayTask, actionTask);

                return await actionTask;
            }
            finally
            {
                // Runs whether the action succeeded or threw, so a shown dialog is closed before
                // the result or exception reaches the caller.
                await CloseProgressDialog();
            }
        }

        private async Task ShowProgressDialog(Task delayTask, Task actionTask, CancellationTokenSource cancellationTokenSource = null)
        {
            // Blocks the calling thread, not just this method, until the delay ends or the action
            // finishes.
            Task.WaitAny(delayTask, actionTask);
            await locker.WaitAsync();
            // An action that finished within the delay gets no dialog at all, and
            // CloseProgressDialog then finds no controller.
            if (!actionTask.IsCompleted)
            {
                // Inside a modal loop with a MetroWindow active, the dialog is hosted on that
                // window, which stays visible; otherwise the dialog is hosted on the main window.
                if (ComponentDispatcher.IsThreadModal && WindowManager.GetActiveWindow() is MahApps.Metro.Controls.MetroWindow)
                {
                    visibleWindows = WindowManager.GetVisibleWindows()
                        .OfType<MahApps.Metro.Controls.MetroWindow>()
                        .Except(WindowManager.GetMainWindow())
                        .Except(WindowManager.GetActiveWindow())
                        .ToList();
                    visibleWindows.ForEach(x => x.Hide());
                    progressDialogController = await WindowManager.ShowProgressAsync(
                        ((MahApps.Metro.Controls.MetroWindow)WindowManager.GetActiveWindow()), String.Empty,
                        message, cancellationTokenSource != null);
                }
                else
                {
                    visibleWindows = WindowManager.GetVisibleWindows()
                        .OfType<MahApps.Metro.Controls.MetroWindow>()
                        .Except(WindowManager.GetMainWindow())
                        .ToList();
                    visibleWindows.ForEach(x => x.Hide());
                    progressDialogController = await WindowManager.ShowProgressAsync(
                        ((MahApps.Metro.Controls.MetroWindow)WindowManager.GetMainWindow()), String.Empty,
                        message, cancellationTokenSource != null);
                }
                // Applies the message and progress stored by calls made before the dialog existed.
                progressDialogController.SetMessage(message);
                progressDialogController.SetProgress(progress);
                progressDialogController.SetIndeterminate();
                if (cancellationTokenSource != null)
                {
                    progressDialogController.Canceled += (o, e) => cancellationTokenSource.Cancel();
                }
            }
            locker.Release();
        }

        private async Task CloseProgressDialog()
        {
            await locker.WaitAsync();
            if (progressDialogController != null)
            {
                await progressDialogController.CloseAsync();
                progressDialogController = null;
                // Restores only the windows this executor hid, and only when a dialog was actually
                // shown.
                visibleWindows?.ForEach(x => x.Show());
            }
            locker.Release();
        }

        public async Task SetMessage(string message)
        {
            await locker.WaitAsync();
            this.message = message;
            // Before the dialog exists, the value is only stored for ShowProgressDialog to apply.
            progressDialogController?.SetMessage(message);
            locker.Release();
        }

        public async Task SetProgress(double progress)
        {
            await locker.WaitAsync();
            this.progress = progress;
            progressDialogController?.SetProgress(progress);
            locker.Release();
        }

        /// <summary>
        /// Delay settings are read when ExecuteAction starts, so call these before it.
        /// </summary>
        public LongRunningUIActionExecutor Immediate()
        {
            waitMilisBeforeShowingAnimation = 0;
            return this;
        }

        public LongRunningUIActionExecutor SetDelay(int miliseconds)
        {
            waitMilisBeforeShowingAnimation = miliseconds;
            return this;
        }

        public LongRunningUIActionExecutor Indeterminate()
        {
            // Affects only a dialog already shown; a newly shown dialog is made indeterminate
            // anyway.
            progressDialogController?.SetIndeterminate();
            return this;
        }

        public LongRunningUIActionExecutor AsNewTask()
        {
            asNewTask = true;
            return this;
        }
    }
}
