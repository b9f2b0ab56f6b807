/*
 * Represents one WIM file being extracted with ManagedWimLib into a folder beside it, exposing
 * paths, progress, state and error text as observable properties for the view. Extract chooses a
 * free target folder, opens the archive, registers a progress callback and extracts the first
 * image. Every property change it makes is marshalled onto the UI thread through IUIDispatcher.
 * The Open command then either shows the extracted folder in Explorer or displays the recorded
 * error.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ManagedWimLib;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Dispatching;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


namespace SelraTix.Toolbox.UI.WIM
{
    internal partial class WimExtractItem : ObservableObject
    {
        private readonly IDialogManager _dialogManager;
        private readonly IUIDispatcher _uiDispatcher;
        [ObservableProperty]
        private string _sourcePath = null!;
        [ObservableProperty]
        private string _targetPath = null!;
        [ObservableProperty]
        private string _name = null!;
        [ObservableProperty]
        private string _description = null!;
        [ObservableProperty]
        private double _progress;
        [ObservableProperty]
        private WimExtractItemState _state = WimExtractItemState.Opening;
        [ObservableProperty]
        private string _error = null!;

        /// <summary>
        /// State starts at Opening, moves to Extracting when wimlib reports that the image begins,
        /// then ends at Extracted or Error.
        /// </summary>
        internal enum WimExtractItemState
        {
            Opening,
            Opened,
            Extracting,
            Extracted,
            Error
        }

        public WimExtractItem(string sourcePath, IDialogManager dialogManager, IUIDispatcher uiDispatcher)
        {
            _sourcePath = sourcePath;
            _name = Path.GetFileName(sourcePath);
            _description = Path.GetDirectoryName(sourcePath);
            _dialogManager = dialogManager;
            _uiDispatcher = uiDispatcher;
        }

        internal async Task Extract()
        {
            var directory = Path.GetDirectoryName(SourcePath)!;
            var fileName = Path.GetFileNameWithoutExtension(SourcePath)!;
            var targetPath = Path.Combine(directory, fileName);
            int count = 0;
            // A missing or empty folder is used as is, while a non-empty one gets a counter
            // suffix. For example, img\install.wim targets img\install, then "install (1)",
            // "install (2)" and so on until a free one is found.
            while (Directory.Exists(targetPath) && Directory.EnumerateFileSystemEntries(targetPath).Any())
            {
                count++;
                targetPath = Path.Combine(directory, $"{fileName} ({count})");
            }
            // Awaited so that TargetPath is set before ExtractImage reads it below.
            await _uiDispatcher.EnqueueAsync(() => TargetPath = targetPath);

            try
            {
                if (!Directory.Exists(targetPath))
                    Directory.CreateDirectory(targetPath);
                using (var wim = Wim.OpenWim(SourcePath, OpenFlags.None))
                {
                    var dispatcher = new ProgressDispatcher(_uiDispatcher, progress => Progress = progress);
                    // The callback is invoked on the extracting thread, so every state and
                    // progress update inside it is queued to the UI dispatcher.
                    wim.RegisterCallback(delegate (ProgressMsg msg, object? info, object? progCtx)
                    {
                        if (msg == ProgressMsg.ExtractImageBegin)
                            _uiDispatcher.EnqueueAsync(() => State = WimExtractItemState.Extracting);

                        if (info is ExtractProgress extractProgress)
                        {
                            if (msg == ProgressMsg.ExtractFileStructure)
                            {
                                // Progress is split in half: the file structure phase fills 0 to
                                // 0.5 by file count, and the streams phase fills 0.5 to 1 by
                                // bytes. For example, 3 of 4 GB written gives 0.5 + 0.5 × 0.75 =
                                // 0.875.
                                dispatcher.EnqueueProgressAsync(0.5 * ((double)extractProgress.CurrentFileCount / extractProgress.EndFileCount));
                            }
                            else if (msg == ProgressMsg.ExtractStreams)
                            {
                                dispatcher.EnqueueProgressAsync(0.5 + 0.5 * ((double)extractProgress.CompletedBytes / extractProgress.TotalBytes));
                            }
                        }

                        // Returning Continue every time means extraction cannot be cancelled from
                        // this callback.
                        return CallbackStatus.Continue;
                    });
                    // Index 1 selects the first image, since wimlib numbers images from 1.
                    wim.ExtractImage(1, TargetPath, 0);
                    await _uiDispatcher.EnqueueAsync(() => State = WimExtractItemState.Extracted);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to extract wim file.", ex);
                // The failure is both logged and stored in Error, so Open can show the message
                // later.
                await _uiDispatcher.EnqueueAsync(delegate
                {
                    Error = "Failed to extract wim file. " + ex.Message;
                    State = WimExtractItemState.Error;
                });
            }
        }

        [RelayCommand]
        private void Open()
        {
            if (State == WimExtractItemState.Extracted)
            {
                // The path is quoted so folders with spaces open correctly; disposing only
                // releases the process handle.
                using (Process.Start("explorer.exe", "\"" + TargetPath + "\""))
                {
                }
            }
            else if (State == WimExtractItemState.Error)
            {
                // Shown without awaiting; in states other than Extracted and Error, Open does
                // nothing.
                _dialogManager.ShowErrorAsync(Error);
            }
        }
    }
}
