/*
 * Code-behind for the main window. It sets up a custom title bar and, before closing, asks other
 * parts of the app through a messenger whether the user must confirm. Once the root frame loads,
 * it shows the main menu, validates the license, sends a launch telemetry event, and demands
 * activation if the license is invalid. Both handlers get services from the default Ioc container
 * and return to the UI thread through DispatcherQueue.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Logging;
using SelraTix.Suite.Telemetry;
using SelraTix.Telemetry;
using SelraTix.Toolbox.UI.MainMenu;
using SelraTix.Toolbox.UI.Messages;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace SelraTix.Toolbox.UI
{
    public sealed partial class MainWindow : Microsoft.UI.Xaml.Window
    {
        /// <summary>
        /// This is set only after the user confirms exit, so any later Closing is let through
        /// without asking again.
        /// </summary>
        private bool _forceShutdown;

        public MainWindow()
        {
            this.InitializeComponent();

            this.ExtendsContentIntoTitleBar = true;  // Enable custom title bar
            this.SetTitleBar(TitleBar);      // Set draggable area

            this.SetWidowTitleAndIcon(WindowTitle, WindowIcon);
            AppWindow.ApplyTitleBarActionButtonBackgroundCorrection();

            RootFrame.Loaded += RootFrame_Loaded;
            AppWindow.Closing += AppWindow_Closing;
        }

        private void AppWindow_Closing(AppWindow sender, AppWindowClosingEventArgs args)
        {
            if (_forceShutdown)
                return;

            // Any recipient registered for AppClosingMessage may reply, and a reply is taken as a
            // reason to confirm. Only the first reply is shown as the dialog text.
            var message = WeakReferenceMessenger.Default.Send<AppClosingMessage>();
            if (message.Responses.Count == 0)
                return;

            // Closing is cancelled at once because the event cannot wait for the dialog; the app
            // exits only if the user picks Yes.
            args.Cancel = true;
            DispatcherQueue.TryEnqueue(async () =>
            {
                var dialogManager = Ioc.Default.GetService<IDialogManager>();
                var result = await dialogManager.ShowDialogAsync("Action in progress", message.Responses.First(), "Yes", "No");
                if (result == ContentDialogResult.Primary)
                {
                    _forceShutdown = true;
                    Application.Current.Exit();
                }
            });
        }

        private async void RootFrame_Loaded(object sender, RoutedEventArgs e)
        {
            // After ConfigureAwait(false) the rest of this method may run off the UI thread, which
            // is why navigation and dialogs are queued on DispatcherQueue.
            await Task.Delay(50).ConfigureAwait(false);

            DispatcherQueue.TryEnqueue(() =>
            {
                RootFrame.Navigate(typeof(MainMenuPage));
            });

            var licenseLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "license.lic");
            var licenseManager = Ioc.Default.GetService<LicenseManager>();
            // The lookup order is the AppData license path, then license.lic one directory above
            // the app base directory, then the base license path. The last one is validated
            // without checking that it exists.
            if (File.Exists(MpFilesAndDirectories.AppDataLicensePath))
            {
                licenseManager.ValidateFromFile(MpFilesAndDirectories.AppDataLicensePath);
            }
            else if (File.Exists(licenseLocation))
            {
                licenseManager.ValidateFromFile(licenseLocation);
            }
            else
            {
                licenseManager.ValidateFromFile(MpFilesAndDirectories.BaseLicenseFilePath);
            }

            var license = licenseManager.GetLicense();
            var telemetryProvider = Ioc.Default.GetService<ITelemetryProvider>();
            telemetryProvider.SendEvent(new LaunchEvent("SelraTix Toolbox", license));

            DispatcherQueue.TryEnqueue(() =>
            {
                if (licenseManager.IsValid())
                    return;

                var activateLicenseViewModel = Ioc.Default.GetService<Settings.ActivateLicenseViewModel>();
                var dialogManager = Ioc.Default.GetService<IDialogManager>();
                // If the activation dialog closes with the license still invalid, the app exits.
                // The continuation may run off the UI thread, so Exit is queued back onto it.
                _ = dialogManager.ShowDialogAsync(activateLicenseViewModel).ContinueWith((t) =>
                {
                    if (!licenseManager.IsValid())
                    {
                        DispatcherQueue.TryEnqueue(() =>
                        {
                            Application.Current.Exit();
                        });
                    }
                });
            });
        }
    }
}
