/*
 * Sets up the Blueprints window with content extended into a custom title bar. It is sized 1000 by
 * 620 and placed relative to the main window, which it obtains through the Ioc-registered
 * WindowProvider. It also sets its title and icon and applies a background correction to the
 * caption buttons.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Xaml.Controls;
using SelraTix.WinUI.Commons;
using System.Drawing;

namespace MasterWrapper.UI.Blueprints
{
    public sealed partial class BlueprintsWindow
    {
        private static readonly Size DefaultWindowSize = new Size(1000, 620);

        public BlueprintsWindow()
        {
            InitializeComponent();
            ExtendsContentIntoTitleBar = true;
            SetTitleBar(TitleBar);

            var appWindow = AppWindow;
            var mainAppWindow = Ioc.Default.GetService<WindowProvider<MainWindow>>()!.Provide().AppWindow;
            appWindow.MoveAndResizeRelativeTo(mainAppWindow, DefaultWindowSize);
            this.SetWidowTitleAndIcon(WindowTitle, WindowIcon);
            appWindow.SetIcon(@"Assets/Blueprints.ico");
            appWindow.ApplyTitleBarActionButtonBackgroundCorrection();
        }
    }
}
