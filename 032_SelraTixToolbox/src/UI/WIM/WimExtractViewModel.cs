/*
 * Lets the user pick .wim files, adds one extract item per pick to Apps and starts that item's
 * extraction in the background. When the app is asked to close, it checks the items' states and
 * replies with a confirmation prompt if any is still opening or extracting.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.Toolbox.UI.Messages;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.Windows.Storage.Pickers;
using System.Collections.ObjectModel;

namespace SelraTix.Toolbox.UI.WIM;

internal partial class WimExtractViewModel : ObservableRecipient
{
    private readonly IDialogManager _dialogManager;
    private readonly IUIDispatcher _uiDispatcher;

    [ObservableProperty]
    public partial ObservableCollection<WimExtractItem> Apps { get; set; }

    [ObservableProperty]
    public partial bool IsExpanded { get; set; }

    public WimExtractViewModel(IDialogManager dialogManager, IUIDispatcher uiDispatcher)
    {
        _dialogManager = dialogManager;
        _uiDispatcher = uiDispatcher;
        Apps = [];

        // The close handler is registered with the recipient's Messenger when the view model is
        // constructed.
        Messenger.Register<WimExtractViewModel, AppClosingMessage>(this, (r, m) => r.Receive(m));
    }

    private void Receive(AppClosingMessage message)
    {
        // A reply is sent only while an item is Opening or Extracting; otherwise this handler
        // raises no objection to closing.
        if (Apps.Select(app => app.State).ContainsAtLeastOne(WimExtractItem.WimExtractItemState.Opening, WimExtractItem.WimExtractItemState.Extracting))
        {
            message.Reply("Your WIM package is still extracting. Do you want to close the application?");
        }
    }


    [RelayCommand]
    private async Task Browse()
    {
        PickFileResult result = await _dialogManager.PickFile([".wim"]);
        if (result != null && !string.IsNullOrEmpty(result.Path))
        {
            var item = Apps.FirstOrDefault(a => a.SourcePath.Equals(result.Path, StringComparison.OrdinalIgnoreCase));
            // A path already in the list is added again only after its item reaches Opened or a
            // later state. This relies on state ordering, so a pick of the same file while it is
            // still opening is ignored.
            if (item is null || item.State >= WimExtractItem.WimExtractItemState.Opened)
            {
                item = new WimExtractItem(result.Path, _dialogManager, _uiDispatcher);
                Apps.Add(item);
                IsExpanded = true;

                // Extraction runs on the thread pool and is not awaited, so Browse returns as soon
                // as the item is added.
                _ = Task.Run(item.Extract);
            }
        }
    }
}
