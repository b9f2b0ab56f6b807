/*
 * Runs work on the thread pool and shows a MahApps progress dialog if the work outlasts a delay,
 * 500 ms by default. Other visible MetroWindows are hidden while the dialog is up. Setter methods
 * configure the delay and blocking before ExecuteAction, and the work reports through SetMessage
 * and SetProgress. A one-slot SemaphoreSlim guards the controller, message and progress shared by
 * the dialog code and these setters.
 */
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using MahApps.Metro.Controls;

namespace SelraTix.Presentation
{
	public class WorkerWithProgressDialog
	{
		private int waitMilisBeforeShowingAnimation = 500;
		private ProgressDialogController progressDialogController;

		private string message;
		private double progress;
		private SemaphoreSlim locker = new SemaphoreSlim(1);

		private IEnumerable<Window> visibleWindows;

		private bool waitProgressWithBlocking;

		public async Task ExecuteAction(Action action, CancellationTokenSource cancellationTokenSource = null)
		{
			try
			{
				var delayTask = Task.Delay(waitMilisBeforeShowingAnimation);
				var actionTask = Task.Run(() => action());
				// With zero delay the dialog opens before the action is awaited. Otherwise opening
				// runs unawaited, so the caller moves on to await the action. If a 100 ms action
				// finishes first, finally runs with no controller, and the later open sees the
				// completed task and shows nothing.
				if (waitMilisBeforeShowingAnimation == 0)
				{
					await ShowProgressDialog(delayTask, actionTask, cancellationTokenSource);
				}
				else
				{
					var forget = ShowProgressDialog(delayTask, actionTask, cancellationTokenSource);
				}
				// The blocking option holds the calling thread until the delay ends or the action
				// finishes, for example up to 500 ms by default.
				if (waitMilisBeforeShowingAnimation > 0 && waitProgressWithBlocking)
				{
					Task.WaitAny(delayTask, actionTask);
				}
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
				var actionTask = Task.Run(() => action());
				if (waitMilisBeforeShowingAnimation == 0)
				{
					await ShowProgressDialog(delayTask, actionTask);
				}
				else
				{
					var forget = ShowProgressDialog(delayTask, actionTask);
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

		/// <summary>
		/// The token source both adds a cancel button and is cancelled from the dialog's Canceled
		/// event; the action must observe the token itself.
		/// </summary>
		public async Task ExecuteAction(Action<CancellationToken> action)
		{
			var cancellationTokenSource = new CancellationTokenSource();
			var cancellationToken = cancellationTokenSource.Token;
			await ExecuteAction(() => action(cancellationToken), cancellationTokenSource);
		}

		private async Task ShowProgressDialog(Task delayTask, Task actionTask, CancellationTokenSource cancellationTokenSource = null)
		{
			// Waits out the full delay; a completed action is detected by the IsCompleted check
			// below.
			await delayTask;
			await locker.WaitAsync();

			if (!actionTask.IsCompleted)
			{
				// In a modal loop the dialog is attached to the active MetroWindow, which stays
				// visible; otherwise it goes on the main window.
				if (ComponentDispatcher.IsThreadModal && WindowManager.GetActiveWindow() is MetroWindow)
				{
					visibleWindows = WindowManager.GetVisibleWindows().OfType<MetroWindow>().Except(WindowManager.GetMainWindow()).Except(WindowManager.GetActiveWindow()).ToList();
					visibleWindows.ForEach(x => x.Hide());
					progressDialogController = await WindowManager.ShowProgressAsync(WindowManager.GetActiveWindow() as MetroWindow, string.Empty, message, (cancellationTokenSource != null));
				}
				else
				{
					visibleWindows = WindowManager.GetVisibleWindows().OfType<MetroWindow>().Except(WindowManager.GetMainWindow()).ToList();
					visibleWindows.ForEach(x => x.Hide());
					progressDialogController = await WindowManager.ShowProgressAsync(WindowManager.GetMainWindow() as MetroWindow, string.Empty, message, (cancellationTokenSource != null));
				}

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
				visibleWindows?.ForEach(x => x.Show());
			}

			locker.Release();
		}

		public void SetMessage(string message)
		{
			// A blocking Wait on the shared lock, so the update waits while a dialog is being
			// opened or closed. The stored message is applied to a dialog opened later.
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
			this.waitMilisBeforeShowingAnimation = 0;
		}

		public void SetDelay(int miliseconds)
		{
			this.waitMilisBeforeShowingAnimation = miliseconds;
		}

		public void WaitProgressWithBlocking()
		{
			this.waitProgressWithBlocking = true;
		}

		public void SetIndeterminate()
		{
			// Only affects an open dialog, and unlike the setters above it takes no lock.
			progressDialogController?.SetIndeterminate();
		}
	}
}
