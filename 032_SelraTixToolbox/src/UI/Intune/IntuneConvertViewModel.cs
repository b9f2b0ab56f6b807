/*
 * Holds the list of source files the user picks and turns each one into an intunewin package in
 * the background. Browse adds an item, then starts the build on the thread pool. Every state,
 * progress and error change is routed through the UI dispatcher. While that runs, it adds the file
 * count and size to the item's description. An app-closing message gets a reply whenever any item
 * is still converting.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.Intune;
using SelraTix.Logging;
using SelraTix.Toolbox.Helpers;
using SelraTix.Toolbox.UI.Messages;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Dispatching;
using Microsoft.Windows.Storage.Pickers;
namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneConvertViewModel : ObservableRecipient
{
	private readonly IIntunewinFileBuilder _intunewinFileBuilder;
	private readonly IDialogManager _dialogManager;
	private readonly IUIDispatcher _uiDispatcher;
	[ObservableProperty]
	private ObservableCollection<IntuneConvertItem> _apps;

	[ObservableProperty]
	private bool _isExpanded;

	public IntuneConvertViewModel(IIntunewinFileBuilder intunewinFileBuilder, IDialogManager dialogManager, IUIDispatcher uiDispatcher)
	{
		_intunewinFileBuilder = intunewinFileBuilder;
		_dialogManager = dialogManager;
		_uiDispatcher = uiDispatcher;
		_apps = [];
		// The closing flow sends this message to every registered recipient; replying with text is
		// how this view model asks for the close to be confirmed.
		Messenger.Register<IntuneConvertViewModel, AppClosingMessage>(this, delegate(IntuneConvertViewModel r, AppClosingMessage m)
		{
			r.Receive(m);
		});
	}

	private void Receive(AppClosingMessage message)
	{
		// No reply is sent when nothing is converting, including when the list is empty.
		if (Apps.Select((IntuneConvertItem app) => app.State).Contains(IntuneConvertItem.IntuneConvertItemState.Converting))
		{
			message.Reply("Your Intune package is still converting. Do you want to close the application?");
		}
	}

	[RelayCommand]
	private async Task Browse()
	{
		PickFileResult result = await _dialogManager.PickFile(".msi", ".mst", ".exe", ".ps1");
		if (result != null && !string.IsNullOrEmpty(result.Path))
		{
			IntuneConvertItem app = new IntuneConvertItem(result.Path, _dialogManager);
			Apps.Add(app);
			IsExpanded = true;
			// The build runs off the UI thread, so item properties bound to the view are set
			// through the dispatcher rather than directly.
			Task convertTask = Task.Run(async delegate
			{
				try
				{
					await _uiDispatcher.EnqueueAsync(delegate
					{
						app.State = IntuneConvertItem.IntuneConvertItemState.Converting;
					});
					IntuneProgressCallback progressCallback = new IntuneProgressCallback(delegate(IntuneProgressCallback pc)
					{
						// The value is read now so that each queued update shows the progress at
						// callback time, not whatever it is when the dispatcher runs. These
						// updates are not awaited.
						double progressCapture = pc.Progress;
						_uiDispatcher.EnqueueAsync(delegate
						{
							app.Progress = progressCapture;
						});
					});
					string outputFile = _intunewinFileBuilder.Build(result.Path, progressCallback);
					app.OutputFile = outputFile;
					await _uiDispatcher.EnqueueAsync(delegate
					{
						app.State = IntuneConvertItem.IntuneConvertItemState.Converted;
					});
				}
				catch (Exception ex)
				{
					Logger.Error("Failed to convert source file to intunewin file.", ex);
					await _uiDispatcher.EnqueueAsync(delegate
					{
						app.Error = "Failed to convert source file to intunewin file. " + ex.Message;
						app.State = IntuneConvertItem.IntuneConvertItemState.Error;
					});
				}
			});
			// The size and count scan runs alongside the conversion. With N0, 1234 files becomes
			// "1,234 files" under an English culture, and the result is prefixed to the existing
			// description.
			var (fileSize, fileCount) = await Task.Run(() => FileSystemHelpers.GetDirectorySizeAndFileCount(result.Path));
			app.Description = $"{fileCount:N0} files  |  {FileSystemHelpers.FormatFileSize(fileSize)}\n" + app.Description;
			// Awaiting last keeps the command running until the build has finished or failed.
			await convertTask;
		}
	}
}
