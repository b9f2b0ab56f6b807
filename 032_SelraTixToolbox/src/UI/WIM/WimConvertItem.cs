/*
 * One entry in a WIM conversion list. It packs the contents of SourcePath into a new
 * XPRESS-compressed WIM file beside it and exposes name, progress, state and error as observable
 * properties. Convert runs the whole job and reacts to the scan-end and written-bytes callbacks
 * from wimlib. It sends state and progress changes to the UI thread through IUIDispatcher. Open
 * then either reveals the finished file in Explorer or shows the stored error, depending on State.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ManagedWimLib;
using SelraTix.Logging;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace SelraTix.Toolbox.UI.WIM
{
    internal partial class WimConvertItem : ObservableObject
    {
        /// <summary>
        /// State starts at Reading, the default enum value, because the constructor never sets it.
        /// It moves to Converting when scanning ends, then to Converted or Error.
        /// </summary>
        internal enum WimConvertItemState
        {
            Reading,
            Converting,
            Converted,
            Error
        }

        private readonly IDialogManager _dialogManager;
        private readonly IUIDispatcher _uiDispatcher;
        [ObservableProperty] private string _sourcePath;
        [ObservableProperty] private string _targetPath;
        [ObservableProperty] private string _name;
        [ObservableProperty] private string _description;
        [ObservableProperty] private double _progress;
        [ObservableProperty] private WimConvertItemState _state;
        [ObservableProperty] private string _error;

        public WimConvertItem(string sourcePath, IDialogManager dialogManager, IUIDispatcher uiDispatcher)
        {
            _sourcePath = sourcePath;
            _name = Path.GetFileName(sourcePath);
            _description = Path.GetDirectoryName(sourcePath);

            _dialogManager = dialogManager;
            _uiDispatcher = uiDispatcher;
        }

        internal async Task Convert()
        {
            try
            {
                var targetPath = SourcePath + ".wim";
                var counter = 0;
                // This picks the first free name: for "D:\data" it tries "D:\data.wim", then
                // "D:\data (1).wim", "D:\data (2).wim" and so on.
                while (File.Exists(targetPath))
                {
                    counter++;
                    targetPath = $"{SourcePath} ({counter}).wim";
                }

                TargetPath = targetPath;

                var progressDispatcher = new ProgressDispatcher(_uiDispatcher, (p) =>
                {
                    Progress = p;
                });

                using var wim = Wim.CreateNewWim(CompressionType.XPRESS);
                wim.RegisterCallback((msg, info, progCtx) =>
                {
                    if (msg == ProgressMsg.ScanEnd)
                    {
                        _uiDispatcher.EnqueueAsync(() =>
                        {
                            State = WimConvertItemState.Converting;
                        });
                    }

                    if (msg == ProgressMsg.WriteStreams)
                    {
                        if (info is WriteStreamsProgress writeStreamsProgress)
                        {
                            // The fraction runs from 0 to 1; for example, 250 of 1000 bytes gives
                            // 0.25, which goes to progressDispatcher, whose callback sets
                            // Progress.
                            progressDispatcher.EnqueueProgressAsync((double)writeStreamsProgress.CompletedBytes / writeStreamsProgress.TotalBytes);
                        }
                    }

                    return CallbackStatus.Continue;
                });

                // The image is named after the target file without its extension, for example
                // "data (1)". Write then writes image 1 using one thread per processor.
                wim.AddImage(SourcePath, Path.GetFileNameWithoutExtension(TargetPath), null, AddFlags.None);
                wim.Write(TargetPath, 1, WriteFlags.None, (uint)Environment.ProcessorCount);
                await _uiDispatcher.EnqueueAsync(() =>
                {
                    State = WimConvertItemState.Converted;
                });
            }
            catch (Exception ex)
            {
                // Any failure, including while picking the target path, ends in the Error state,
                // and the message is kept for Open to show.
                Logger.Error("Failed to convert source files to wim file.", ex);
                await _uiDispatcher.EnqueueAsync(() =>
                {
                    Error = "Failed to convert source files to wim file. " + ex.Message;
                    State = WimConvertItemState.Error;
                });
            }
        }

        [RelayCommand]
        private void Open()
        {
            if (State == WimConvertItemState.Converted)
            {
                using (Process.Start("explorer.exe", "/select,\"" + TargetPath + "\""))
                {
                }
            }
            else if (State == WimConvertItemState.Error)
            {
                _dialogManager.ShowErrorAsync(Error);
            }
        }
    }
}
