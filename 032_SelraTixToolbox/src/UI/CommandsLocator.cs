/*
 * Exposes shared command objects for XAML binding; each is fetched once from the default Ioc
 * container when the class is first used.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.WinUI.Commons.Commands;

namespace SelraTix.Toolbox.UI
{
    internal class CommandsLocator
    {
        public static HyperlinkCommands HyperlinkCommands { get; } = Ioc.Default.GetService<HyperlinkCommands>();

        public static ClipboardCommands ClipboardCommands { get; } = Ioc.Default.GetService<ClipboardCommands>();
    }
}
