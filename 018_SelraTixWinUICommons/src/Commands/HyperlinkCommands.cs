using System.Diagnostics;
using Microsoft.Win32;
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

    /// <summary>
    /// Generates OpenPathCommand; Explorer opens a folder itself and a file's folder with the file
    /// selected.
    /// </summary>
    [RelayCommand]
    private void OpenPath(string path)
    {
        var arguments = File.Exists(path) ? $"/select,\"{path}\"" : $"\"{path}\"";
        using var _ = Process.Start("explorer.exe", arguments);
    }

    /// <summary>
    /// Generates OpenPathWithErrorDialogCommand: as OpenPath, but a path that does not exist or
    /// cannot be opened is reported in an error dialog.
    /// </summary>
    [RelayCommand]
    private async Task OpenPathWithErrorDialog(string path)
    {
        try
        {
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                throw new FileNotFoundException($"The path \"{path}\" does not exist.", path);
            }

            OpenPath(path);
        }
        catch (Exception exception)
        {
            await _dialogManager.ShowErrorAsync(exception.Message);
        }
    }

    /// <summary>
    /// Generates OpenRegistryCommand; the Registry Editor opens at the last key it remembers, so
    /// the key is stored there first, and -m starts a new window even when one is open. Shell
    /// execution lets Windows ask for the elevation the Registry Editor needs.
    /// </summary>
    [RelayCommand]
    private void OpenRegistry(string key)
    {
        Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Applets\Regedit", "LastKey", key);
        using var _ = Process.Start(new ProcessStartInfo("regedit.exe", "-m") { UseShellExecute = true });
    }
}
