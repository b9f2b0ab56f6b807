/*
 * Lists the .intunewin files the user picks and extracts each one on a background task, reporting
 * per-file state, progress, output folder and error through IntuneExtractItem rows. It also
 * answers the app's closing message while any row is still decoding or extracting.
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
using SelraTix.Toolbox.Messages;
using Microsoft.Win32;
using Wpf.Ui;
using Wpf.Ui.Extensions;

namespace SelraTix.Toolbox.ViewModels;

internal partial class IntuneExtract : ObservableRecipient
{
	private readonly IContentDialogService _contentDialogService;

	[ObservableProperty] private ObservableCollection<IntuneExtractItem> _apps;

	[ObservableProperty] private bool _isExpanded;

	public IntuneExtract(IContentDialogService contentDialogService)
	{
		_contentDialogService = contentDialogService;

		_apps = [];

		// The static lambda captures nothing; the recipient comes back as r, and Receive is called
		// on it.
		Messenger.Register<IntuneExtract, AppClosingMessage>(this, static (r, m) => { r.Receive(m); });
	}

	private void Receive(AppClosingMessage message)
	{
		// Replies "extracting" when ContainsAtLeastOne reports a Decoding or Extracting state
		// among the rows.
		if (Apps.Select(static app => app.State).ContainsAtLeastOne(IntuneExtractItem.IntuneExtractItemState.Decoding,
			    IntuneExtractItem.IntuneExtractItemState.Extracting))
			message.Reply("extracting");
	}

	[RelayCommand]
	private void Browse()
	{
		var dlg = new OpenFileDialog
		{
			Filter = ".intunewin|*.intunewin;"
		};
		if (dlg.ShowDialog() == true && !string.IsNullOrEmpty(dlg.FileName))
		{
			var app = new IntuneExtractItem(dlg.FileName, _contentDialogService);
			Apps.Add(app);

			IsExpanded = true;

			// Fire-and-forget: Browse returns at once, and the task reports back only through the
			// row's properties.
			_ = Task.Run(() =>
			{
				// The stage name picks the state. Any other stage name, or a null stage, leaves
				// State unchanged while Progress still updates.
				var p = new IntuneProgressCallback(pc =>
				{
					var ipc = (IntuneProgressCallback)pc;
					if (ipc.CurrentStage?.Name == "Decoding")
						app.State = IntuneExtractItem.IntuneExtractItemState.Decoding;
					else if (ipc.CurrentStage?.Name == "Extracting")
						app.State = IntuneExtractItem.IntuneExtractItemState.Extracting;

					app.Progress = pc.Progress;
				});

				IntunewinFile f = null;
				try
				{
					f = IntunewinFile.Open(dlg.FileName);

					var outputDir = f.Extract(p);

					app.OutputDirectory = outputDir;
					app.State = IntuneExtractItem.IntuneExtractItemState.Extracted;
				}
				catch (Exception ex)
				{
					Logger.Error("Failed to extract intunewin file.", ex);
					app.Error = ex.Message;
					app.State = IntuneExtractItem.IntuneExtractItemState.Error;
				}
				finally
				{
					// Cleanup runs after both success and failure; it is skipped only when Open
					// itself threw and f is still null.
					f?.Cleanup();
				}
			});
		}
	}
}
