/*
 * Main window view model that guards closing the app while other parts report work in progress. On
 * each window-closing command it broadcasts an AppClosingMessage. If any recipient replies, it
 * cancels the close and asks the user to confirm, showing the first reply inside the question. If
 * the user agrees, it sets a flag and shuts down the application. The flag lets the closing that
 * follows the shutdown pass through without asking again.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Toolbox.Messages;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Wpf.Ui;
using Wpf.Ui.Appearance;
using Wpf.Ui.Extensions;

namespace SelraTix.Toolbox.ViewModels
{
    internal partial class MainWindow : ObservableRecipient
    {
        private readonly IContentDialogService _contentDialogService;
        /// <summary>
        /// Set once the user has confirmed, so the next closing is not intercepted.
        /// </summary>
        private bool _forceShutdown;

        [ObservableProperty]
        private ApplicationTheme _selectedApplicationTheme;

        public MainWindow(IContentDialogService contentDialogService)
        {
            _contentDialogService = contentDialogService;
        }

        [RelayCommand]
        private async Task WindowClosing(CancelEventArgs cancelEventArgs)
        {
            if (!_forceShutdown)
            {
                // Recipients that still have work running reply with a status word; no replies
                // means closing goes ahead untouched.
                AppClosingMessage message = Messenger.Send<AppClosingMessage>();

                if (message.Responses.Count > 0)
                {
                    // Cancel is set before the first await, because the closing event reads it
                    // when the handler returns at that await; setting it after the dialog would
                    // come too late.
                    cancelEventArgs.Cancel = true;

                    SimpleContentDialogCreateOptions dialogOptions = new SimpleContentDialogCreateOptions
                    {
                        Title = "Upload in progress",
                        Content = $"Your Intune package is still {message.Responses.First()}. Do you want to close the application?",
                        SecondaryButtonText = "Yes",
                        CloseButtonText = "No"
                    };
                    Wpf.Ui.Controls.ContentDialogResult result = await _contentDialogService.ShowSimpleDialogAsync(dialogOptions);

                    // Only Yes (the secondary button) shuts down; No or dismissing the dialog
                    // leaves the window open.
                    if (result == Wpf.Ui.Controls.ContentDialogResult.Secondary)
                    {
                        _forceShutdown = true;
                        Application.Current.Shutdown();
                    }
                }
            }
        }
    }
}
