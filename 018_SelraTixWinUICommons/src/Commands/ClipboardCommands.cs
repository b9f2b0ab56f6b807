/*
 * Puts a given string on the Windows clipboard as text, exposed as a generated relay command.
 */
using CommunityToolkit.Mvvm.Input;

namespace SelraTix.WinUI.Commons.Commands;

public partial class ClipboardCommands
{
    [RelayCommand]
    private static void Copy(string content)
    {
        var package = new Windows.ApplicationModel.DataTransfer.DataPackage();
        package.SetText(content);
        Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(package);
    }
}
