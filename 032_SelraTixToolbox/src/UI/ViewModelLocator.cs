/*
 * Static access points for page view models, used for binding. Unlike CommandsLocator, each getter
 * asks the default Ioc container again on every read. Whether the same instance comes back
 * therefore depends on how each view model is registered.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using SelraTix.Toolbox.UI.InstalledApps;
using SelraTix.Toolbox.UI.Intune;
using SelraTix.Toolbox.UI.PMPC;
using SelraTix.Toolbox.UI.Settings;
using SelraTix.Toolbox.UI.WIM;

namespace SelraTix.Toolbox.UI
{
    class ViewModelLocator
    {
        public static InstalledAppsPageViewModel InstalledApps => Ioc.Default.GetService<InstalledAppsPageViewModel>();

        public static IntunePageViewModel IntunePage => Ioc.Default.GetService<IntunePageViewModel>();

        public static PMPCPageViewModel PMPCPage => Ioc.Default.GetService<PMPCPageViewModel>();

        public static IntuneWinFileConverterPageViewModel IntuneWinFileConverterPage => Ioc.Default.GetService<IntuneWinFileConverterPageViewModel>();

        public static WimFileConverterPageViewModel WimFileConverterPage => Ioc.Default.GetService<WimFileConverterPageViewModel>();

        public static SettingsPageViewModel SettingsPage => Ioc.Default.GetService<SettingsPageViewModel>();
    }
}
