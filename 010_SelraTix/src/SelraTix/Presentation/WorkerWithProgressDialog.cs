/*
 * Runs an action on the thread pool and shows a MahApps progress dialog only if it is still
 * running after a delay (500 ms by default), with optional cancellation. Callers set the delay and
 * blocking behaviour first, call ExecuteAction, and may call SetMessage and SetProgress from the
 * action while it runs. A one-slot semaphore guards the stored message, the progress and the
 * dialog controller, which the show step, the close step and those setters share. Other visible
 * MetroWindows are hidden while the dialog is open and shown again when it closes.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace SelraTix.Presentation
{
    public class WorkerWithProgressDialog
    {
        private int waitMilisBeforeShowingAnimation = 500;
        private ProgressDialogController progressDialogController;
        private SemaphoreSlim locker = new SemaphoreSlim(1);

        private string message;
        private double progress;

        private IEnumerable<Window> visibleWindows;


        /// <summary>
        /// When set and the delay is above zero, ExecuteAction blocks the calling thread until the
        /// delay elapses or the action ends.
        /// </summary>
        private bool waitProgressWithBlocking;

        public async Task ExecuteAction(Action action, CancellationTokenSource cancellationTokenSource = null)
        {
            try
            {
                Task delayTask = Task.Delay(waitMilisBeforeShowingAnimation);
                Task actionTask = Task.Run(() => { action(); });
                // With no delay the show step is awaited, so the dialog is open before the action
                // result is awaited; otherwise showing goes on in the background and waits out the
                // delay by itself.
                if (waitMilisBeforeShowingAnimation == 0)
                {
                    await ShowProgressDialog(delayTask, actionTask, cancellationTokenSource); 
                }
                else
                {
                    ShowProgressDialog(delayTask, actionTask, cancellationTokenSource); 
                }
                if (waitMilisBeforeShowingAnimation > 0 && waitProgressWithBlocking)
                {
                    Task.WaitAny(new Task[] { delayTask, actionTask });
                }
                await actionTask;
            }
            finally
            {
                // The close step runs only after the action completes, so if the background show
                // step gets past its delay later, it sees the finished action and shows nothing.
                await CloseProgressDialog();
            }
        }

        public async Task<T> ExecuteAction<T>(Func<T> action)
        {
            try
            {
                Task delayTask = Task.Delay(waitMilisBeforeShowingAnimation);
                Task<T> actionTask = Task.Run(() => { return action(); });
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
                    Task.WaitAny(new Task[] { delayTask, actionTask });
                }
                return await actionTask;
            }
            finally
            {
                await CloseProgressDialog();
            }
        }

        /// <summary>
        /// The token comes from a new source, and that source is passed on so the dialog gets a
        /// Cancel button wired to it; the action decides when to check the token.
        /// </summary>
        public async Task ExecuteAction(Action<CancellationToken> action)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = cancellationTokenSource.Token;
            await ExecuteAction(() =>
            {
                action(cancellationToken);
            }, cancellationTokenSource);
        }

        private async Task ShowProgressDialog(Task delayTask, Task actionTask, CancellationTokenSource cancellationTokenSource = null)
        {
            await delayTask;
            await locker.WaitAsync();
            if (!actionTask.IsCompleted)
            {
                // Under a modal MetroWindow the dialog goes on that active window, which stays
                // visible; otherwise it goes on the main window and every other visible
                // MetroWindow is hidden.
                if (ComponentDispatcher.IsThreadModal && WindowManager.GetActiveWindow() is MetroWindow)
                {
                    visibleWindows = WindowManager.GetVisibleWindows().OfType<MetroWindow>().Except(WindowManager.GetMainWindow()).Except(WindowManager.GetActiveWindow()).ToList();
                    visibleWindows.ForEach(x => x.Hide());
                    progressDialogController = await WindowManager.ShowProgressAsync((MetroWindow)WindowManager.GetActiveWindow(), string.Empty, message, cancellationTokenSource != null);
                }
                else
                {
                    visibleWindows = WindowManager.GetVisibleWindows().OfType<MetroWindow>().Except(WindowManager.GetMainWindow()).ToList();
                    visibleWindows.ForEach(x => x.Hide());
                    progressDialogController = await WindowManager.ShowProgressAsync((MetroWindow)WindowManager.GetMainWindow(), string.Empty, message, cancellationTokenSource != null);
                }
                progressDialogController.SetMessage(message);
                progressDialogController.SetProgress(progress);
                // The bar is always made indeterminate on show, even if SetProgress already stored
                // a value.
                progressDialogController.SetIndeterminate();
                if(cancellationTokenSource != null)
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
                visibleWindows?.ForEach(x => x.Show());
            }
            locker.Release();
        }

        /// <summary>
        /// Blocks synchronously on the semaphore; the value is stored even before a dialog exists
        /// and is applied when one is shown.
        /// </summary>
        public void SetMessage(string message)
        {
            locker.Wait();
            this.message = message;
            progressDialogController?.SetMessage(message);
            locker.Release();
        }

        public void SetProgress(double progress)
        {
            locker.Wait();
            this.progress = progress;
            progressDialogController?.SetProgress(progress);
            locker.Release();
        }

        public void ShowProgressImmediately()
        {
            waitMilisBeforeShowingAnimation = 0;
        }

        public void SetDelay(int miliseconds)
        {
            waitMilisBeforeShowingAnimation = miliseconds;
        }

        public void WaitProgressWithBlocking()
        {
            waitProgressWithBlocking = true;
        }

        /// <summary>
        /// Has no effect until a dialog is shown, and does not take the semaphore.
        /// </summary>
        public void SetIndeterminate()
        {
            progressDialogController?.SetIndeterminate();
        }
    }
}
