/*
 * Static shortcuts that fetch the hyperlink and clipboard command objects from the default
 * CommunityToolkit service provider on every property read.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.WinUI.Commons.Commands;

namespace MasterWrapper.UI.Commands;

internal static class CommandsLocator
{
    public static HyperlinkCommands HyperlinkCommands => Ioc.Default.GetService<HyperlinkCommands>();
    public static ClipboardCommands ClipboardCommands => Ioc.Default.GetService<ClipboardCommands>();
}
