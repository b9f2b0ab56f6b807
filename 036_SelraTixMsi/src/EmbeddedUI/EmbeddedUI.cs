namespace SelraTix.Msi.EmbeddedUI
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using CommunityToolkit.Mvvm.Input;
    using Microsoft.Deployment.WindowsInstaller;
    using SelraTix.Msi.UI;

    /// <summary>
    /// The UI that EmbeddedUIAdapter hands the engine's calls to. Written for the build (the class is missing)
    /// from its callers: the adapter, Interop's message and result codes, SelraTix.Msi.UI's files-in-use view
    /// and the "FilesInUse" record that MP_DetectRunningProcesses sends. Messages it does not show get None,
    /// so the engine handles them itself.
    /// </summary>
    internal class EmbeddedUI
    {
        private Session _session;

        // Set when the user cancels a dialog; the engine learns it from the reply to its next progress message.
        private bool _cancelRequested;

        public bool Initialize(Session session, Interop.MsiInstallUILevel uiLevel)
        {
            _session = session;
            _cancelRequested = false;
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
                case Interop.MsiInstallMessage.ActionStart:
                case Interop.MsiInstallMessage.ActionData:
                case Interop.MsiInstallMessage.Progress:
                    return _cancelRequested ? Interop.MsiMessageResult.Cancel : Interop.MsiMessageResult.None;
                default:
                    return Interop.MsiMessageResult.None;
            }
        }

        public void Shutdown()
        {
            _session = null;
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
            string title = _session["ProductName"];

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
