/*
 * Keeps the list of WIM conversion items shown on the page. Each time the user picks a folder, it
 * adds a new item and runs that item's conversion in the background. It also listens for
 * AppClosingMessage, so closing the app while an item state is Reading or Converting produces a
 * confirmation question. Apps and IsExpanded are observable, so the view updates as items are
 * added and the list expands.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.Toolbox.UI.Messages;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Dispatching;
using Microsoft.Windows.Storage.Pickers;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace SelraTix.Toolbox.UI.WIM
{
    internal partial class WimConvertViewModel : ObservableRecipient
    {
        private readonly IDialogManager _dialogManager;
        private readonly IUIDispatcher _uiDispatcher;
        [ObservableProperty]
        private ObservableCollection<WimConvertItem> _apps;
        [ObservableProperty]
        private bool _isExpanded;

        public WimConvertViewModel(IDialogManager dialogManager, IUIDispatcher uiDispatcher)
        {
            _dialogManager = dialogManager;
            _uiDispatcher = uiDispatcher;

            _apps = [];

            // Registered in the constructor so the close check is in place before any item exists;
            // the handler only forwards to Receive.
            Messenger.Register<WimConvertViewModel, AppClosingMessage>(this, (r, m) => r.Receive(m));
        }

        private void Receive(AppClosingMessage message)
        {
            // ContainsAtLeastOne is given the two in-progress states; when it matches, the reply
            // text becomes the question asked before closing.
            if (Apps.Select(app => app.State).ContainsAtLeastOne(WimConvertItem.WimConvertItemState.Reading, WimConvertItem.WimConvertItemState.Converting))
            {
                message.Reply("Your WIM package is still converting. Do you want to close the application?");
            }
        }

        [RelayCommand]
        private async Task Browse()
        {
            var result = await _dialogManager.PickFolder();
            if (result != null && !string.IsNullOrEmpty(result.Path))
            {
                var item = Apps.FirstOrDefault(a => a.SourcePath.Equals(result.Path, StringComparison.OrdinalIgnoreCase));
                // Folders are matched case-insensitively, and an existing item whose state sorts
                // before Converted blocks a second run. An item at Converted or any later state
                // lets a new item for the same folder be added beside it.
                if (item != null && item.State < WimConvertItem.WimConvertItemState.Converted)
                    return;

                item = new WimConvertItem(result.Path, _dialogManager, _uiDispatcher);
                Apps.Add(item);
                IsExpanded = true;
                // Conversion runs on the thread pool without being awaited, so the command returns
                // at once.
                _ = Task.Run(item.Convert);
            }
        }
    }
}
