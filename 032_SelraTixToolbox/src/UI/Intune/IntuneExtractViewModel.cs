/*
 * Lets the user pick an .intunewin package, adds an item for it to the Apps list, and extracts it
 * on a background task. The worker reports stage and progress through a callback, and every change
 * to the item's state, progress, output folder or error is sent to the UI thread through the
 * dispatcher. When the application is closing, it asks for confirmation if any item is still
 * decoding or extracting.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.Intune;
using SelraTix.Logging;
using SelraTix.Toolbox.UI.Messages;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace SelraTix.Toolbox.UI.Intune;

partial class IntuneExtractViewModel : ObservableRecipient
{
    #region Private Members

    private readonly IDialogManager _dialogManager;
    private readonly IUIDispatcher _uiDispatcher;

    [ObservableProperty]
    private ObservableCollection<IntuneExtractItem> _apps;

    [ObservableProperty]
    private bool _isExpanded;

    #endregion

    #region Constructors

    public IntuneExtractViewModel(IDialogManager dialogManager, IUIDispatcher uiDispatcher)
    {
        _dialogManager = dialogManager;
        _uiDispatcher = uiDispatcher;

        _apps = [];

        // Registering in the constructor means every AppClosingMessage on this recipient's
        // messenger reaches Receive, which replies only when work is still running.
        Messenger.Register<IntuneExtractViewModel, AppClosingMessage>(this, (r, m) => r.Receive(m));
    }

    #endregion

    #region Private Methods

    private void Receive(AppClosingMessage message)
    {
        // One item in Decoding or Extracting is enough to reply; items in Extracted, Error or any
        // other state don't hold up closing.
        if (Apps.Select(app => app.State).ContainsAtLeastOne(
                IntuneExtractItem.IntuneExtractItemState.Decoding,
                IntuneExtractItem.IntuneExtractItemState.Extracting))
        {
            message.Reply("Your Intune package is still extracting. Do you want to close the application?");
        }
    }

    [RelayCommand]
    private async Task Browse()
    {
        var result = await _dialogManager.PickFile(".intunewin");

        // A cancelled picker (null result) or an empty path adds nothing.
        if (result != null && !String.IsNullOrEmpty(result.Path))
        {
            var app = new IntuneExtractItem(result.Path, _dialogManager);

            Apps.Add(app);
            IsExpanded = true;

            // The task is not awaited, so Browse returns as soon as the item is listed; failures
            // are caught inside and shown on the item instead.
            _ = Task.Run(async () =>
            {
                // Routes plain progress reports for this item onto the UI thread by setting
                // app.Progress.
                var progressDispatcher = new ProgressDispatcher(_uiDispatcher, progress => app.Progress = progress);

                var callback = new IntuneProgressCallback(ipc =>
                {
                    // This callback runs on the worker thread. A stage change sets the state and
                    // progress together in one UI-thread call. Other reports within the same stage
                    // go through the progress dispatcher.
                    if (ipc.CurrentStage?.Name == "Decoding" &&
                        app.State != IntuneExtractItem.IntuneExtractItemState.Decoding)
                    {
                        // The values are copied into locals so the queued lambda applies the state
                        // and progress of this report.
                        var stateChanged = IntuneExtractItem.IntuneExtractItemState.Decoding;
                        var progress = ipc.Progress;
                        _ = _uiDispatcher.EnqueueAsync(() =>
                        {
                            app.State = stateChanged;
                            app.Progress = progress;
                        });
                    }
                    else if (ipc.CurrentStage?.Name == "Extracting" &&
                             app.State != IntuneExtractItem.IntuneExtractItemState.Extracting)
                    {
                        var stateChanged = IntuneExtractItem.IntuneExtractItemState.Extracting;
                        var progress = ipc.Progress;
                        _ = _uiDispatcher.EnqueueAsync(() =>
                        {
                            app.State = stateChanged;
                            app.Progress = progress;
                        });
                    }
                    else
                    {
                        progressDispatcher.EnqueueProgressAsync(ipc.Progress);
                    }
                });

                // Declared outside the try so finally can reach it; if Open throws, it stays null
                // and Cleanup is skipped.
                IntunewinFile? file = null;

                try
                {
                    file = IntunewinFile.Open(result.Path);

                    var output = file.Extract(callback);

                    // Awaited so the item shows Extracted before finally runs Cleanup.
                    await _uiDispatcher.EnqueueAsync(() =>
                    {
                        app.OutputDirectory = output;
                        app.State = IntuneExtractItem.IntuneExtractItemState.Extracted;
                    });
                }
                catch (Exception e)
                {
                    // The full exception goes to the log, while the item shows only its message.
                    Logger.Error("Failed to extract intunewin file.", e);

                    await _uiDispatcher.EnqueueAsync(() =>
                    {
                        app.Error = "Failed to extract intunewin file. " + e.Message;
                        app.State = IntuneExtractItem.IntuneExtractItemState.Error;
                    });
                }
                finally
                {
                    // Runs after both success and failure.
                    file?.Cleanup();
                }
            });
        }
    }

    #endregion
}
