/*
 * Runs a task and shows a MahApps progress dialog over the main window only if the task outlasts a
 * delay, 500 ms by default. Create and the With methods configure an instance fluently before an
 * Invoke method is called, and ProgressCallback lets the work push message and progress updates. A
 * one-slot SemaphoreSlim serializes opening, closing and updating, because these share the
 * controller, message and progress fields. While the dialog is up, other visible MetroWindows
 * except the main one are hidden, and they are shown again on close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;

namespace SelraTix.Presentation
{
	public class ActionWithProgressDialog
	{
		private int _waitMilisBeforeShowingAnimation = 500;
		private readonly ProgressCallback _progressCallback;

		private string _message;
		private double _progress;

		private readonly SemaphoreSlim _locker;

		private MetroDialogSettings _metroDialogSettings;

		private ProgressDialogController _progressDialogController;
		private IEnumerable<Window> _visibleWindows;

		private ActionWithProgressDialog()
		{
			_locker = new SemaphoreSlim(1);

			// Updates are stored even before a dialog exists, so ShowProgressDialog applies the
			// latest message and progress when it opens.
			_progressCallback = new ProgressCallback(async cb =>
			{
				await _locker.WaitAsync();
				_message = cb.Message;
				_progress = cb.Progress;
				_progressDialogController?.SetMessage(_message);
				_progressDialogController?.SetProgress(_progress);
				_locker.Release();
			});
		}

		public ProgressCallback ProgressCallback => _progressCallback;

		public static ActionWithProgressDialog Create()
		{
			return new ActionWithProgressDialog();
		}

		/// <summary>
		/// Runs the synchronous action on the thread pool and hands it this instance for progress
		/// reporting.
		/// </summary>
		public async Task InvokeBackground(Action<ActionWithProgressDialog> action)
		{
			await InvokeAsync(awpd =>
			{
				return Task.Run(() =>
				{
					action.Invoke(this);
				});
			});
		}

		public async Task<T> InvokeBackground<T>(Func<ActionWithProgressDialog, T> action)
		{
			return await InvokeAsync(awpd =>
			{
				return Task.Run(() =>
				{
					return action.Invoke(this);
				});
			});
		}

		public async Task InvokeAsync(Func<ActionWithProgressDialog, Task> action)
		{
			try
			{
				// The action starts before the delay, so it runs during the wait. With the default
				// 500 ms, a 200 ms action never shows a dialog, and a 2 s action shows one after
				// about 500 ms.
				var actionTask = action.Invoke(this);
				var delayTask = Task.Delay(_waitMilisBeforeShowingAnimation);
				await ShowProgressDialog(delayTask, actionTask);
				await actionTask;
			}
			finally
			{
				// Runs even when the action throws, so an opened dialog is always closed.
				await CloseProgressDialog();
			}
		}

		public async Task<T> InvokeAsync<T>(Func<ActionWithProgressDialog, Task<T>> action)
		{
			try
			{
				var actionTask = action.Invoke(this);
				var delayTask = Task.Delay(_waitMilisBeforeShowingAnimation);
				await ShowProgressDialog(delayTask, actionTask);
				return await actionTask;
			}
			finally
			{
				await CloseProgressDialog();
			}
		}

		/// <summary>
		/// Stores the message for a dialog opened later and also updates an open one.
		/// </summary>
		public ActionWithProgressDialog WithInitialMessage(string message)
		{
			_message = message;
			_progressDialogController?.SetMessage(message);
			return this;
		}

		public ActionWithProgressDialog WithoutDelay()
		{
			_waitMilisBeforeShowingAnimation = 0;
			return this;
		}

		public ActionWithProgressDialog WithDelay(int milliseconds)
		{
			_waitMilisBeforeShowingAnimation = milliseconds;
			return this;
		}

		public ActionWithProgressDialog WithMetroDialogSettings(MetroDialogSettings settings)
		{
			_metroDialogSettings = settings;
			return this;
		}

		public ActionWithProgressDialog ResetToIntermediate()
		{
			_progressDialogController?.SetMessage(_message);
			return this;
		}

		private async Task ShowProgressDialog(Task delayTask, Task actionTask, CancellationTokenSource cancellationTokenSource = null)
		{
			// Blocks the calling thread until the delay elapses or the action completes, whichever
			// comes first.
			Task.WaitAny(delayTask, actionTask);

			await _locker.WaitAsync();

			// If the action already finished, no dialog is created and the controller stays null,
			// so closing does nothing.
			if (!actionTask.IsCompleted)
			{
				// In a modal loop with a MetroWindow active, that window also stays visible;
				// otherwise only the main window does.
				if (ComponentDispatcher.IsThreadModal && WindowManager.GetActiveWindow() is MetroWindow)
				{
					_visibleWindows = WindowManager.GetVisibleWindows().OfType<MetroWindow>().Except(WindowManager.GetMainWindow()).Except(WindowManager.GetActiveWindow()).ToList();
				}
				else
				{
					_visibleWindows = WindowManager.GetVisibleWindows().OfType<MetroWindow>().Except(WindowManager.GetMainWindow()).ToList();
				}
				
				_visibleWindows.ForEach(x => x.Hide());

				_progressDialogController = await WindowManager.ShowProgressAsync(
					WindowManager.GetMainWindow() as MetroWindow,
					string.Empty,
					_message,
					(cancellationTokenSource != null),
					_metroDialogSettings);
				_progressDialogController.SetMessage(_message);
				_progressDialogController.SetProgress(_progress);
				_progressDialogController.SetIndeterminate();
				if (cancellationTokenSource != null)
				{
					_progressDialogController.Canceled += (o, e) => cancellationTokenSource.Cancel();
				}
			}

			_locker.Release();
		}

		private async Task CloseProgressDialog()
		{
			await _locker.WaitAsync();

			if (_progressDialogController != null)
			{
				await _progressDialogController.CloseAsync();
				// Clearing the controller makes a repeated close a no-op. Windows are re-shown
				// only if a dialog was actually opened.
				_progressDialogController = null;
				_visibleWindows?.ForEach(x => x.Show());
			}

			_locker.Release();
		}
	}
}
