using System.Diagnostics;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;

namespace SelraTix.WinUI.Commons.Commands;

public partial class HyperlinkCommands
{
    private readonly IDialogManager _dialogManager;

    public HyperlinkCommands(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    /// <summary>
    /// Generates OpenWebCommand; the path is handed to the shell, which opens it with the
    /// registered handler.
    /// </summary>
    [RelayCommand]
    private void OpenWeb(string path)
    {
        var startInfo = new ProcessStartInfo(path);
        // Shell execution is required so a URL opens in the default browser instead of being
        // started as an executable.
        startInfo.UseShellExecute = true;
        // The Process handle is disposed at once; the launched program keeps running.
        using var _ = Process.Start(startInfo);
    }
}
