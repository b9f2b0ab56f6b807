/*
 * Keeps a list of source files being converted to .intunewin packages. Browse lets the user pick a
 * file, appends an item for it and starts the conversion on a background task, which updates the
 * item's state, output file or error. The view model also listens for AppClosingMessage and
 * replies while any item is still Converting, so the closing logic can learn that work is in
 * progress.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using SelraTix.Intune;
using SelraTix.Logging;
using SelraTix.Toolbox.Messages;
using SelraTix.Toolbox.ViewModels;
using Microsoft.Win32;
using Wpf.Ui;
using Wpf.Ui.Controls;

namespace SelraTix.Toolbox.ViewModels
{
    internal partial class IntuneConvert : ObservableRecipient
    {
        private readonly IIntunewinFileBuilder _intunewinFileBuilder;

        private readonly IContentDialogService _contentDialogService;

        /// <summary>
        /// Items stay in the order they were added; nothing here removes them.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<IntuneConvertItem> _apps;

        [ObservableProperty]
        private bool _isExpanded;

        public IntuneConvert(IIntunewinFileBuilder intunewinFileBuilder, IContentDialogService contentDialogService)
        {
            _intunewinFileBuilder = intunewinFileBuilder;
            _contentDialogService = contentDialogService;

            _apps = new ObservableCollection<IntuneConvertItem>();

            Messenger.Register<IntuneConvert, AppClosingMessage>(this, (r, m) => r.Receive(m));
        }

        private void Receive(AppClosingMessage message)
        {
            // Checks the state of every item and replies once if at least one is Converting,
            // however many are.
            if (Apps.Select(app => app.State).Contains(IntuneConvertItem.IntuneConvertItemState.Converting))
            {
                message.Reply("converting");
            }
        }

        [RelayCommand]
        private void Browse()
        {
            // The filter has a display label and then the patterns; the dialog returns a single
            // file.
            var dlg = new OpenFileDialog
            {
                Filter = ".msi;.mst;.exe;.ps1|*.msi;*.mst;*.exe;*.ps1;",
            };
            
            var result = dlg.ShowDialog();

            // ShowDialog returns bool?, and only true counts as a choice; false or null means
            // cancelled.
            if (result == true)
            {
                if (!string.IsNullOrEmpty(dlg.FileName))
                {
                    // The item is added and the list expanded before conversion starts, so the
                    // file appears at once in its initial state.
                    var app = new IntuneConvertItem(dlg.FileName, _contentDialogService);
                    Apps.Add(app);
                    IsExpanded = true;
                    // The task is not awaited, so Browse returns immediately and the item's
                    // properties change from a thread-pool thread.
                    Task.Run(async () =>
                    {
                        try
                        {
                            app.State = IntuneConvertItem.IntuneConvertItemState.Converting;

                            var intunewinFile = await _intunewinFileBuilder.Build(dlg.FileName);
                            app.OutputFile = intunewinFile;
                            app.State = IntuneConvertItem.IntuneConvertItemState.Converted;
                        }
                        catch (Exception ex)
                        {
                            // A failure is logged and recorded on the item only; it does not leave
                            // the task.
                            Logger.Error("Failed to convert source file to intunewin file.", ex);
                            app.Error = ex.Message;
                            app.State = IntuneConvertItem.IntuneConvertItemState.Error;
                        }
                    });
                }
            }
        }
    }
}
