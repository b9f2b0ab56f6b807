/*
 * Wires the main window to MainApplicationViewModel: that view model becomes the data context,
 * handles the Closing event and receives an action that closes the window. Window placement is
 * restored from and saved to the settings config. Once loaded, the window registers the
 * cell-editing manager, watches the clipboard to clear the clipboard temp directory, checks for
 * expiring support and sends a launch telemetry event carrying the license; once closed, it stops
 * the clipboard monitor.
 */
using System;
using System.Linq;
using System.Windows;

using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Licensing;
using SelraTix.Presentation;
using SelraTix.Shared.Presentation;
using SelraTix.Suite.Telemetry;
using SelraTix.ViewModels;
using SelraTix.WPF.Commons;

using MahApps.Metro.Controls;


namespace SelraTix.Views
{
    /// <summary>
    /// MainApplicationView.xaml 的交互逻辑
    /// </summary>
    public partial class MainApplicationView : MetroWindow
    {
        public MainApplicationView()
        {
            InitializeComponent();

            FocusVisualStyleRemover.Execute();
            DataContext = DependencyManager.Find<MainApplicationViewModel>();
            InitWindowStartupSettings();
            // The view model receives the window's closing event arguments directly, so it takes
            // part in every close of the main window.
            Closing += DependencyManager.Find<MainApplicationViewModel>().OnWindowsClosingEvent;
            DependencyManager.Find<MainApplicationViewModel>().CloseWindowAction = new(Close);
            Loaded += (o, e) =>
            {
                // The cell-editing manager is registered only after the window is loaded, not in
                // the constructor.
                DependencyManager.Register<DataGridCellEditingControlManager>();
                DependencyManager.Find<ClipboardMonitor>().OnClipboardChange += () =>
                {
                    try
                    {
                        // When no path on the clipboard's file drop list lies under the clipboard
                        // temp directory, for example after the user copies unrelated text, the
                        // temp files are no longer referenced and are deleted. Clipboard access
                        // can throw when another process holds the clipboard, so any error is
                        // ignored and the directory is left as it is.
                        if (Clipboard.GetFileDropList().Cast<string>().Where(x =>
                        {
                            return x.StartsWith(AppTempDirManager.GetClipboardTempDir());
                        }).IsEmpty())
                        {
                            AppTempDirManager.ClearClipboardTempDir();
                        }
                    }
                    catch
                    {
                    }
                };
                // The monitor starts only after the handler is attached, so the first change
                // already reaches it; Stop in Closed pairs with this Start.
                ClipboardMonitor clipboardMonitor = DependencyManager.Find<ClipboardMonitor>();
                clipboardMonitor.Start(this);
                SelraTix.Shared.Presentation.SupportDialogProvider.CheckForExpiringSupport();
                License license = DependencyManager.Find<LicenseManager>().GetLicense();
                DependencyManager.Find<TelemetryProvider>().SendEvent(new LaunchEvent("SelraTix", license));
            };

            Closed += (o, e) =>
            {
                DependencyManager.Find<ClipboardMonitor>().Stop();
            };
        }

        private void InitWindowStartupSettings()
        {
            MpAppSettingsConfig appConfig = DependencyManager.Find<MpAppSettingsConfig>();

            // Reads saved placement into the settings; a missing value becomes 0 for the sizes and
            // positions and WindowState.Normal for the state.
            Action<WindowStartupPostionSettings> setWindowPosition = win =>
            {
                win.WindowTop = appConfig.WindowTop.GetValueOrDefault();
                win.WindowLeft = appConfig.WindowLeft.GetValueOrDefault();
                win.WindowHeight = appConfig.WindowHeight.GetValueOrDefault();
                win.WindowWidth = appConfig.WindowWidth.GetValueOrDefault();
                win.WindowState = appConfig.WindowState.GetValueOrDefault();
            };

            // Copies the window's current placement back into the config and saves it on each
            // call; WindowStartupPostionManager decides when to call it.
            Action<WindowStartupPostionSettings> updateWindowPosition = win =>
            {
                appConfig.WindowTop = win.WindowTop;
                appConfig.WindowLeft = win.WindowLeft;
                appConfig.WindowHeight = win.WindowHeight;
                appConfig.WindowWidth = win.WindowWidth;
                appConfig.WindowState = win.WindowState;
                appConfig.Save();
            };

            WindowStartupPostionManager.Setup(this, setWindowPosition, updateWindowPosition);
        }

    }

}
