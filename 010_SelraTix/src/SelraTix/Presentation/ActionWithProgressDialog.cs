/*
 * Runs a piece of work and shows a MahApps progress dialog on the main window only if the work
 * outlasts a delay (500 ms by default). A caller gets an instance from Create, configures it with
 * the fluent With... methods, then calls InvokeAsync or InvokeBackground; the work receives the
 * instance and reports through its ProgressCallback. The message, the progress and the dialog
 * controller are shared by the callback, the show step and the close step, and a one-slot
 * semaphore serializes their access. Other visible MetroWindows are hidden while the dialog shows
 * and are shown again when it closes.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace SelraTix.Presentation
{
    public class ActionWithProgressDialog
    {
        private readonly ProgressCallback _progressCallback;
        /// <summary>
        /// Single-permit semaphore that keeps the progress callback from racing the show and close
        /// steps over the message, the progress and the controller.
        /// </summary>
        private readonly SemaphoreSlim _locker;

        private ActionWithProgressDialog()
        {
            _locker = new SemaphoreSlim(1);
            // Updates the dialog only for values that changed; before a dialog exists the values
            // are just stored, and ShowProgressDialog applies them when it opens one.
            _progressCallback = new ProgressCallback(async cb =>
            {
                await _locker.WaitAsync();
                if (_message != cb.Message)
                {
                    _message = cb.Message;
                    _progressDialogController?.SetMessage(_message);
                }
                if (_progress != cb.Progress)
                {
                    _progress = cb.Progress;
                    _progressDialogController?.SetProgress(_progress);
                }
                _locker.Release();
            }, ProgressCallback.MessageSeverity.Info);
        }

        public ProgressCallback ProgressCallback
        {
            get { return _progressCallback; }
        }

        private string _message;
        private double _progress;
        private MetroDialogSettings _metroDialogSettings;

        private MahApps.Metro.Controls.Dialogs.ProgressDialogController _progressDialogController;
        private IEnumerable<Window> _visibleWindows;

        /// <summary>
        /// Grace period so short operations finish without a dialog flashing up; WithoutDelay sets
        /// it to 0.
        /// </summary>
        private int _waitMillisBeforeShowingAnimation = 500;

        public static ActionWithProgressDialog Create()
        {
            return new ActionWithProgressDialog();
        }

        /// <summary>
        /// The InvokeBackground overloads wrap the action in Task.Run so it runs on the thread pool
        /// instead of the calling thread, then go through InvokeAsync.
        /// </summary>
        public async Task InvokeBackground(Action<ActionWithProgressDialog> action)
        {
            await InvokeAsync(awpd => Task.Run(() => { action(this); }));
        }

        public async Task InvokeBackground(Func<ActionWithProgressDialog, Task> action)
        {
            await InvokeAsync(awpd => Task.Run(() => action(this)));
        }

        public async Task<T> InvokeBackground<T>(Func<ActionWithProgressDialog, T> action)
        {
            return await InvokeAsync(awpd => Task.Run(() => action(this)));
        }

        public async Task InvokeAsync(Func<ActionWithProgressDialog, Task> action)
        {
            try
            {
                // The action starts first and the delay timer starts after it returns its task;
                // whichever finishes first decides in ShowProgressDialog whether a dialog appears.
                Task actionTask = action(this);
                Task delayTask = Task.Delay(_waitMillisBeforeShowingAnimation);
                await ShowProgressDialog(delayTask, actionTask);
                await actionTask; //to propagate exceptions from await here instead in the try block
            }
            finally
            {
                // Runs even when the action throws, so the dialog closes and hidden windows come
                // back.
                await CloseProgressDialog();
            }
        }

        public async Task<T> InvokeAsync<T>(Func<ActionWithProgressDialog, Task<T>> action)
        {
            try
            {
                Task<T> actionTask = action(this);
                Task delayTask = Task.Delay(_waitMillisBeforeShowingAnimation);
                await ShowProgressDialog(delayTask, actionTask);
                return await actionTask; //to propagate exceptions from await here instead in the try block
            }
            finally
            {
                await CloseProgressDialog();
            }
        }

        public ActionWithProgressDialog WithInitialMessage(string message)
        {
            _message = message;
            _progressDialogController?.SetMessage(message);
            return this;
        }

        public ActionWithProgressDialog WithoutDelay()
        {
            _waitMillisBeforeShowingAnimation = 0;
            return this;
        }

        public ActionWithProgressDialog WithDelay(int milliseconds)
        {
            _waitMillisBeforeShowingAnimation = milliseconds;
            return this;
        }

        public ActionWithProgressDialog WithMetroDialogSettings(MetroDialogSettings settings)
        {
            _metroDialogSettings = settings;
            return this;
        }

        /// <summary>
        /// Returns a shown dialog to the stored message with an indeterminate bar; before a dialog
        /// exists it has no effect.
        /// </summary>
        public ActionWithProgressDialog ResetToIntermediate()
        {
            _progressDialogController?.SetMessage(_message);
            _progressDialogController?.SetIndeterminate();
            return this;
        }

        private async Task ShowProgressDialog(Task delayTask, Task actionTask, CancellationTokenSource cancellationTokenSource = null)
        {
            // Blocks the calling thread, not just the async flow, until the delay elapses or the
            // action completes.
            Task.WaitAny(new Task[] { delayTask, actionTask });
            await _locker.WaitAsync();
            // If the action already finished within the delay, no dialog is shown and no window is
            // hidden.
            if (!actionTask.IsCompleted)
            {
                // When a modal MetroWindow is active it stays visible; otherwise every visible
                // MetroWindow except the main one is hidden. The list is kept so
                // CloseProgressDialog can show the same windows again.
                if (ComponentDispatcher.IsThreadModal && WindowManager.GetActiveWindow() is MetroWindow)
                {
                    _visibleWindows = WindowManager.GetVisibleWindows().OfType<MetroWindow>().Except(WindowManager.GetMainWindow()).Except(WindowManager.GetActiveWindow()).ToList();
                }
                else
                {
                    _visibleWindows = WindowManager.GetVisibleWindows().OfType<MetroWindow>().Except(WindowManager.GetMainWindow()).ToList();
                }
                _visibleWindows.ForEach(x => x.Hide());
                
                _progressDialogController = await WindowManager.ShowProgressAsync((MetroWindow)WindowManager.GetMainWindow(), string.Empty, _message, isCancelable: cancellationTokenSource != null, settings: _metroDialogSettings);
                _progressDialogController.SetMessage(_message);
                _progressDialogController.SetProgress(_progress);
                // Zero progress means no value has been reported yet, so the bar shows as
                // indeterminate instead of empty.
                if (_progress == 0)
                {   
                    _progressDialogController.SetIndeterminate();    
                }
                if(cancellationTokenSource != null)
                {
                    // A cancellation source makes the dialog cancelable, and its Cancel button
                    // cancels that source; the work must watch the token itself.
                    _progressDialogController.Canceled += (o, e) => cancellationTokenSource.Cancel();
                }
            }
            _locker.Release();
        }

        private async Task CloseProgressDialog()
        {
            await _locker.WaitAsync();
            // Null when no dialog was shown, so closing after a quick action does nothing.
            if (_progressDialogController != null)
            {
                await _progressDialogController.CloseAsync();
                _progressDialogController = null;
                _visibleWindows?.ForEach(x => x.Show());
            }
            _locker.Release();
        }
    }
}
