/*
 * Represents one file in an extraction list. It keeps the file's full path, its name and its
 * folder, along with progress, state, output folder and error text that other code updates as the
 * work goes on. The Open command acts on the current state: when the state is Extracted it opens
 * the output folder in Explorer, and when it is Error it shows the error text in a dialog. Any
 * other state does nothing.
 */
using System.Diagnostics;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Wpf.Ui;
using Wpf.Ui.Extensions;

namespace SelraTix.Toolbox.ViewModels;

internal partial class IntuneExtractItem : ObservableObject
{
    /// <summary>
    /// Supplied through the constructor and used only to show the Error text.
    /// </summary>
    private readonly IContentDialogService _contentDialogService;

    [ObservableProperty]
    private string _fullPath;
    [ObservableProperty]
    private string _fileName;
    [ObservableProperty]
    private string _directoryName;

    [ObservableProperty]
    private double _progress = 0;

    [ObservableProperty]
    private IntuneExtractItemState _state;
    [ObservableProperty]
    private string _outputDirectory;
    [ObservableProperty]
    private string _error;

    /// <summary>
    /// Assigns the backing fields directly, so no property-change notifications are raised during
    /// construction.
    /// </summary>
    public IntuneExtractItem(string fullPath, IContentDialogService contentDialogService)
    {
        _fullPath = fullPath;
        _fileName = Path.GetFileName(fullPath);
        // Path.GetDirectoryName returns null for a root path such as "C:\", so this can be null.
        _directoryName = Path.GetDirectoryName(fullPath);
        _contentDialogService = contentDialogService;
    }

    [RelayCommand]
    private void Open()
    {
        if (State == IntuneExtractItemState.Extracted)
        {
            // Wrap in quotes because maybe the output path has commas or spaces.
            Process.Start("explorer.exe", $"\"{OutputDirectory}\"")?.Dispose();
        }
        else if (State == IntuneExtractItemState.Error)
        {
            // Show error.
            _ = _contentDialogService.ShowSimpleDialogAsync(
                new SimpleContentDialogCreateOptions
                {
                    Title = "Extract failed",
                    Content = Error,
                    CloseButtonText = "OK"
                });
        }
    }

    /// <summary>
    /// Open only reacts to Extracted and Error. The earlier states are ignored when the item is
    /// opened.
    /// </summary>
    internal enum IntuneExtractItemState
    {
        Opening = 0,
        Decoding = 1,
        Extracting = 2,
        Extracted = 3,
        Error = 4,
    }
}
