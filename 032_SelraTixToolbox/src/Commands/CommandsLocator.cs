/*
 * Exposes HyperlinkCommands through a static property that asks the default Ioc container for it
 * on every access.
 */
using CommunityToolkit.Mvvm.DependencyInjection;

namespace SelraTix.Toolbox.Commands
{
    internal class CommandsLocator
    {
        public static HyperlinkCommands HyperlinkCommands => Ioc.Default.GetService<HyperlinkCommands>();
    }
}
