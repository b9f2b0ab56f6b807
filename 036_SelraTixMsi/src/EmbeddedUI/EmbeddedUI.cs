namespace SelraTix.Msi.EmbeddedUI
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using CommunityToolkit.Mvvm.Input;
    using Microsoft.Deployment.WindowsInstaller;
    using SelraTix.Msi.UI;

    /// <summary>
    /// The UI that EmbeddedUIAdapter hands the engine's calls to. It works with the adapter, Interop's message and result codes, SelraTix.Msi.UI's installer window and
    /// files-in-use view, the "FilesInUse" record that MP_DetectRunningProcesses sends, and the Mp* properties and
    /// MP_PromptAppsAfterInstall table that the MSI builder writes. The installer window runs on its own UI
    /// thread from Initialize until the user closes it after Shutdown. Messages it does not show get None, so
    /// the engine handles them itself.
    /// </summary>
    internal class EmbeddedUI
    {
        private readonly InstallerWindowViewModel _viewModel = new InstallerWindowViewModel();
        private readonly ProgressViewModel _progress = new ProgressViewModel { Status = "Preparing...", IsIndeterminate = true };
        private readonly InstallerProgress _installerProgress = new InstallerProgress();

        // The apps to offer after a first install, each with the component whose installed path gives its folder.
        private readonly List<(PromptAppAfterInstall App, string ComponentId)> _appsToStart = new List<(PromptAppAfterInstall App, string ComponentId)>();

        private string _productCode;
        private Thread _uiThread;
        private InstallerWindow _window;
        private bool _installFinished;

        // The text of the last error the engine reported; the install ends as failed when there is one.
        private string _error;

        // Set when the user cancels; the engine learns it from the reply to its next progress message.
        private bool _cancelRequested;

        /// <summary>
        /// The session is read here only: its handle is the engine's for the length of this call.
        /// </summary>
        public bool Initialize(Session session, Interop.MsiInstallUILevel uiLevel)
        {
            _cancelRequested = false;
            _productCode = session["ProductCode"];
            _viewModel.Installer.AppInfo = new AppInfo
            {
                Name = session["ProductName"],
                Publisher = session["Manufacturer"],
                Version = session["ProductVersion"],
                Description = session["MpDescription"],
                PublisherUrl = ToUri(session["MpPublisherUrl"]),
                VersionUrl = ToUri(session["MpReleaseNotesUrl"]),
                TncUrl = ToUri(session["MpTncUrl"])
            };
            // The logo is the product's icon (ARPPRODUCTICON names its row in the Icon table).
            if (session["ARPPRODUCTICON"].Length > 0 && session.Database.Tables.Contains("Icon"))
            {
                using (View view = session.Database.OpenView("SELECT `Data` FROM `Icon` WHERE `Name` = ?"))
                using (Record name = new Record(1))
                {
                    name.SetString(1, session["ARPPRODUCTICON"]);
                    view.Execute(name);
                    using (Record row = view.Fetch())
                    using (var logo = new MemoryStream())
                    {
                        row?.GetStream(1).CopyTo(logo);
                        _viewModel.Installer.AppInfo.Logo = logo.ToArray();
                    }
                }
            }

            _progress.CancelCommand = new RelayCommand(Cancel);
            _viewModel.Installer.Content = _progress;

            // As the MP_PromptAppsAfterInstall action, the apps are offered on the first install only.
            if (string.IsNullOrEmpty(session["Installed"]) && session.Database.Tables.Contains("MP_PromptAppsAfterInstall"))
            {
                using (View view = session.Database.OpenView("SELECT `MP_PromptAppsAfterInstall`.`DisplayName`, `File`.`FileName`, `MP_PromptAppsAfterInstall`.`Arguments`, " +
                    "`MP_PromptAppsAfterInstall`.`Ordering`, `Component`.`ComponentId` FROM `MP_PromptAppsAfterInstall`, `File`, `Component` " +
                    "WHERE `MP_PromptAppsAfterInstall`.`File_` = `File`.`File` AND `File`.`Component_` = `Component`.`Component`"))
                {
                    view.Execute();
                    for (Record row = view.Fetch(); row != null; row = view.Fetch())
                    {
                        // FilePath holds the file's name until the install has put the file in its folder.
                        var app = new PromptAppAfterInstall { DisplayName = row.GetString(1), FilePath = Shared.MsiHelpers.GetTargetName(row.GetString(2)), Arguments = session.Format(row.GetString(3)), Order = (int)row[4] };
                        _appsToStart.Add((app, row.GetString(5)));
                        row.Dispose();
                    }
                }
            }

            string primaryAccent = session["MpPrimaryAccent"];
            var windowCreated = new ManualResetEventSlim();
            _uiThread = new Thread(() =>
            {
                _window = new InstallerWindow { DataContext = _viewModel }.WithPrimaryAccent(primaryAccent);
                // Closing the window during the install asks to cancel it; the result stays until the user closes it.
                _window.Closing += (sender, e) =>
                {
                    if (!_installFinished)
                    {
                        e.Cancel = true;
                        Cancel();
                    }
                };
                _window.Loaded += (sender, e) => PInvoke.SetForegroundWindow(new WindowInteropHelper(_window).Handle);
                windowCreated.Set();
                _window.ShowDialog();
                _window.Dispatcher.InvokeShutdown();
            });
            _uiThread.SetApartmentState(ApartmentState.STA);
            _uiThread.Start();
            windowCreated.Wait();
            return true;
        }

        public Interop.MsiMessageResult ProcessMessage(Interop.MsiInstallMessage messageType, Record record)
        {
            switch (messageType)
            {
                case Interop.MsiInstallMessage.FilesInUse:
                    // Fields 1..n name the processes that hold files; the engine retries or stops on the reply.
                    return ShowFilesInUse(GetFields(record));
                case Interop.MsiInstallMessage.Info:
                    // MP_DetectRunningProcesses sends field 0 "FilesInUse" and one "PID=<id>" field per process;
                    // it does not read the reply.
                    if (record != null && record.GetString(0) == Interop.MsiInstallMessage.FilesInUse.ToString())
                    {
                        return ShowFilesInUse(GetProcessPaths(record));
                    }
                    return Interop.MsiMessageResult.None;
                case Interop.MsiInstallMessage.Error:
                case Interop.MsiInstallMessage.FatalExit:
                    _error = record?.ToString();
                    return Interop.MsiMessageResult.None;
                case Interop.MsiInstallMessage.ActionStart:
                case Interop.MsiInstallMessage.ActionData:
                case Interop.MsiInstallMessage.Progress:
                    _installerProgress.ProcessMessage(messageType, record?.ToString());
                    // An action's start names it with its description (field 2).
                    string action = messageType == Interop.MsiInstallMessage.ActionStart ? record?.GetString(2) : null;
                    _window.Dispatcher.Invoke(() =>
                    {
                        _progress.Progress = _installerProgress.Progress;
                        _progress.IsIndeterminate = false;
                        if (!string.IsNullOrEmpty(action) && !_cancelRequested)
                        {
                            _progress.Status = action;
                        }
                    });
                    return _cancelRequested ? Interop.MsiMessageResult.Cancel : Interop.MsiMessageResult.None;
                default:
                    return Interop.MsiMessageResult.None;
            }
        }

        /// <summary>
        /// Shows how the install ended and returns when the user has closed the window.
        /// </summary>
        public void Shutdown()
        {
            _window.Dispatcher.Invoke(() =>
            {
                _installFinished = true;
                if (_cancelRequested)
                {
                    _viewModel.Installer.Content = new ErrorViewModel { Error = "The installation was cancelled." };
                }
                else if (_error != null)
                {
                    _viewModel.Installer.Content = new ErrorViewModel { Error = _error };
                }
                else
                {
                    _viewModel.Installer.Content = new SuccessViewModel
                    {
                        Message = "The installation completed successfully.",
                        AppsToStart = _appsToStart.Select(app => InInstalledFolder(app.App, app.ComponentId)).Where(app => app != null).OrderBy(app => app.Order).ToList(),
                        StartAppCommand = new RelayCommand<PromptAppAfterInstall>(app => Process.Start(new ProcessStartInfo(app.FilePath, app.Arguments ?? string.Empty) { UseShellExecute = true }))
                    };
                }
            });
            _uiThread.Join();
        }

        private void Cancel()
        {
            _cancelRequested = true;
            _progress.Status = "Cancelling...";
        }

        private static Uri ToUri(string value)
        {
            return Uri.TryCreate(value, UriKind.Absolute, out Uri uri) ? uri : null;
        }

        /// <summary>
        /// A component's files share its folder, which its installed key path gives (a file in it, or the folder).
        /// Null when the component was not installed on this machine.
        /// </summary>
        private PromptAppAfterInstall InInstalledFolder(PromptAppAfterInstall app, string componentId)
        {
            uint size = 1024;
            var keyPath = new StringBuilder((int)size);
            if (Interop.MsiGetComponentPath(_productCode, componentId, keyPath, ref size) != (int)InstallState.Local)
            {
                return null;
            }

            app.FilePath = Path.Combine(Path.GetDirectoryName(keyPath.ToString()), app.FilePath);
            return app;
        }

        private static List<string> GetFields(Record record)
        {
            var fields = new List<string>();
            for (int i = 1; record != null && i <= record.FieldCount; i++)
            {
                string field = record.GetString(i);
                if (!string.IsNullOrEmpty(field))
                {
                    fields.Add(field);
                }
            }
            return fields;
        }

        private static List<string> GetProcessPaths(Record record)
        {
            var paths = new List<string>();
            foreach (string field in GetFields(record))
            {
                if (field.StartsWith("PID=", StringComparison.Ordinal) && int.TryParse(field.Substring(4), out int processId))
                {
                    try
                    {
                        using (Process process = Process.GetProcessById(processId))
                        {
                            paths.Add(process.GetExecutablePath());
                        }
                    }
                    catch (ArgumentException)
                    {
                        // The process has ended since it was reported.
                    }
                }
            }
            return paths;
        }

        /// <summary>
        /// Shows the files-in-use view modally and returns Retry, or Cancel when the user cancels or closes it.
        /// </summary>
        private Interop.MsiMessageResult ShowFilesInUse(List<string> names)
        {
            var result = Interop.MsiMessageResult.Cancel;
            string title = _viewModel.Installer.AppInfo.Name;

            // The engine calls in on its own thread; a WPF window needs a single-threaded apartment.
            var thread = new Thread(() =>
            {
                var window = new Window
                {
                    Title = title,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                var viewModel = new FileInUseViewModel { FileName = string.Join(Environment.NewLine, names) };
                viewModel.RetryCommand = new RelayCommand(() =>
                {
                    result = Interop.MsiMessageResult.Retry;
                    window.Close();
                });
                viewModel.CancelCommand = new RelayCommand(window.Close);

                var content = new StackPanel();
                content.Children.Add(new FileInUseView());
                content.Children.Add(new FileInUseViewActions());
                window.Content = content;
                window.DataContext = viewModel;

                new WindowInteropHelper(window).Owner = PInvoke.GetDesktopWindow();
                window.Loaded += (sender, e) => PInvoke.SetForegroundWindow(new WindowInteropHelper(window).Handle);
                window.ShowDialog();
                window.Dispatcher.InvokeShutdown();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            if (result == Interop.MsiMessageResult.Cancel)
            {
                _cancelRequested = true;
            }
            return result;
        }
    }
}
