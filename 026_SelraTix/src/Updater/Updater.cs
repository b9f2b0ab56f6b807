using SelraTix.Msi;
using SelraTix.Updater.Api;
using SelraTix.Updater.Api.Config;
using SelraTix.WinTrust;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;

namespace SelraTix.Updater
{
    /// <summary>
    /// One update session, run by the process the scheduler starts as "-updater {sessionId}". It serves IUpdater
    /// on net.pipe://localhost/{Id}-Updater so that the UI can follow the session, then looks up the latest
    /// version, downloads and checks the installer and runs it. Each stage goes to the connected client, and the
    /// outcome to the session log that UpdaterResult reads when the client loses the pipe.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class Updater : IUpdater
    {
        private const uint ErrorSuccessRebootRequired = 3010;
        private const uint ErrorSuccessRebootInitiated = 1641;
        private const uint ErrorInstallUserExit = 1602;
        private const uint ErrorInstallAlreadyRunning = 1618;

        /// <summary>
        /// The UI connects within the 10 seconds UpdaterClient retries for; a scheduled update has no client.
        /// </summary>
        private static readonly TimeSpan ClientConnectTimeout = TimeSpan.FromSeconds(10);

        private readonly string _sessionId;
        private readonly UpdaterConfig _config;
        private readonly TemporaryDirectory _temporaryDirectory;
        private readonly TaskCompletionSource<bool> _clientConnected;
        private readonly TaskCompletionSource<bool> _sessionCompleted;

        private volatile IUpdateProgress _progress;
        private FileLogger _logger;
        private InstalledAppInfo _appInfo;
        private UpdateCheckResult _updateCheckResult;
        private CancellationReason _cancellationReason;
        private bool _isRestarting;

        public Updater(string sessionId) : this(sessionId, new UpdaterConfig())
        {
        }

        internal Updater(string sessionId, UpdaterConfig config)
        {
            this._sessionId = sessionId;
            this._config = config;
            this._temporaryDirectory = new TemporaryDirectory(config);
            this._clientConnected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            this._sessionCompleted = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        /// <summary>
        /// Throws the session's FaultException, whose fault type becomes the process exit code.
        /// </summary>
        public async Task Launch()
        {
            // Like the scheduler, an updater executable without a trusted signature does not serve or install.
            if (WinTrustVerifier.IsTrusted(Environment.ProcessPath) == false)
            {
                throw CreateFault(UpdaterServiceFaultType.ExecutableHashMismatch, "Untrusted digital signature on the updater executable.");
            }

            var serviceHost = new ServiceHost(this, new Uri($"net.pipe://localhost/{this._config.App.Id}-Updater"));
            serviceHost.AddServiceEndpoint(typeof(IUpdater), new NetNamedPipeBinding { SendTimeout = TimeSpan.MaxValue, ReceiveTimeout = TimeSpan.MaxValue }, string.Empty);
            serviceHost.Open();

            try
            {
                await Task.WhenAny(this._clientConnected.Task, Task.Delay(ClientConnectTimeout));
                await Run();

                // The update is installed, and the restart the installer began also stops the scheduler.
                if (this._isRestarting)
                {
                    throw CreateFault(UpdaterServiceFaultType.Restarting, "The installer has initiated a restart.");
                }
            }
            finally
            {
                if (serviceHost.State == CommunicationState.Faulted)
                {
                    serviceHost.Abort();
                }
                else
                {
                    serviceHost.Close();
                }
            }
        }

        /// <summary>
        /// Completes when the session ends, faulted with the session's fault when it fails.
        /// </summary>
        public Task Connect()
        {
            Attach(OperationContext.Current.GetCallbackChannel<IUpdateProgress>());
            return this._sessionCompleted.Task;
        }

        /// <summary>
        /// Reports from now on go to this client; a later client replaces an earlier one.
        /// </summary>
        internal void Attach(IUpdateProgress progress)
        {
            this._progress = progress;
            this._clientConnected.TrySetResult(true);
        }

        internal async Task Run()
        {
            try
            {
                // The scheduler creates and secures the working directories when it starts.
                if (Directory.Exists(this._temporaryDirectory.DownloadsDirectory) == false || Directory.Exists(this._temporaryDirectory.LogsDirectory) == false)
                {
                    throw CreateFault(UpdaterServiceFaultType.WorkingDirectorySetupFailed, $"Working directory \"{this._temporaryDirectory.RootDirectory}\" is not set up.");
                }

                this._logger = new FileLogger(this._temporaryDirectory.GetUpdaterLogFile(this._sessionId), this._config.App.Id);
                this._logger.LogInfo($"Update session {this._sessionId} started.");

                this._appInfo = new InstalledAppInfo { Name = this._config.App.Name, Version = this._config.App.Version };
                Report(UpdateStage.ResolveInstalledAppInfo, CreateData());

                Report(UpdateStage.CheckLatestVersionInfo, CreateData());
                LatestVersionInfo latestVersionInfo = await new LatestVersionInfoResolver(this._config).Get();
                this._updateCheckResult = new UpdateCheckResult { CurrentVersion = this._appInfo.Version, LatestVersion = latestVersionInfo.Version };
                if (Scheduler.IsUpdateAvailable(this._appInfo.Version, latestVersionInfo.Version) == false)
                {
                    throw CreateFault(UpdaterServiceFaultType.LatestVersionAlreadyInstalled, $"Latest version {latestVersionInfo.Version} is already installed ({this._appInfo.Version}).");
                }

                Report(UpdateStage.IsNewerVersionAvailable, CreateData());
                string installerPath = await DownloadInstaller(new Uri(latestVersionInfo.InstallerUrl));

                Report(UpdateStage.CheckArtifactIntegrity, CreateData());
                CheckInstallerIntegrity(installerPath, latestVersionInfo.CheckSum);

                Report(UpdateStage.DetectInstallationConflicts, CreateData());
                await WaitForProcessesClose();

                Install(installerPath);

                Report(UpdateStage.InstallationCompleted, CreateData());
                this._logger.LogInfo("Installation successful.");
                this._sessionCompleted.TrySetResult(true);
            }
            catch (Exception exception)
            {
                FaultException<UpdaterServiceFault> fault = exception as FaultException<UpdaterServiceFault>
                    ?? CreateFault(exception is InstallException ? UpdaterServiceFaultType.InstallationFailed : UpdaterServiceFaultType.UnknownError, exception.Message);

                UpdateProgressData data = CreateData();
                data.Cancel = this._cancellationReason != CancellationReason.None;
                if (fault.Detail.Type == UpdaterServiceFaultType.Cancelled)
                {
                    Report(UpdateStage.Cancelled, data, fault.Message);
                }
                else
                {
                    Report(UpdateStage.Failed, data, fault.Message, exception as InstallException);
                }

                // UpdaterResult reads the fault type back from this line.
                this._logger?.LogError($"Update failed. Code: {fault.Detail.Type} | {fault.Message}");
                this._sessionCompleted.TrySetException(fault);

                throw fault;
            }
            finally
            {
                this._logger?.Dispose();
                this._logger = null;
            }
        }

        private static FaultException<UpdaterServiceFault> CreateFault(UpdaterServiceFaultType type, string message)
        {
            return new FaultException<UpdaterServiceFault>(new UpdaterServiceFault(type), message);
        }

        private UpdateProgressData CreateData()
        {
            return new UpdateProgressData { App = this._appInfo, UpdateCheckResult = this._updateCheckResult };
        }

        /// <summary>
        /// A client that fails to take a report is dropped, and the session goes on without it.
        /// </summary>
        private void Report(UpdateStage stage, UpdateProgressData data, string message = null, Exception updateError = null)
        {
            this._logger?.LogInfo($"Stage: {stage}.{(message == null ? string.Empty : " " + message)}");

            IUpdateProgress progress = this._progress;
            if (progress == null)
            {
                return;
            }

            try
            {
                progress.OnReport(new UpdateProgress { Stage = stage, Data = data, Message = message, UpdateError = updateError });
            }
            catch (Exception exception)
            {
                this._logger?.LogWarning($"Client dropped. Reason: {exception.GetType().Name} | {exception.Message}");
                this._progress = null;
            }
        }

        private async Task<string> DownloadInstaller(Uri installerUri)
        {
            string fileName = Path.GetFileName(installerUri.LocalPath);
            string installerPath = Path.Combine(this._temporaryDirectory.DownloadsDirectory, fileName);
            var download = new DownloadProgress { CurrentFileName = fileName, CurrentFileIndex = 1, TotalFiles = 1 };
            UpdateProgressData data = CreateData();
            data.Download = download;
            Report(UpdateStage.DownloadInstaller, data);

            try
            {
                using (var httpClient = new HttpClient())
                {
                    // Sent like the latest version request, as "Id/Version".
                    httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(this._config.App.Id + "/" + this._config.App.Version);
                    using (HttpResponseMessage response = await httpClient.GetAsync(installerUri, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();
                        long? length = response.Content.Headers.ContentLength;

                        using (Stream source = await response.Content.ReadAsStreamAsync())
                        using (FileStream target = File.Create(installerPath))
                        {
                            var buffer = new byte[81920];
                            long received = 0;
                            int reportedPercent = 0;
                            int read;
                            while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await target.WriteAsync(buffer, 0, read);
                                received += read;

                                // Progress is reported at each whole percent, and only when the size is known.
                                int percent = length > 0 ? (int)(received * 100 / length.Value) : 0;
                                if (percent > reportedPercent)
                                {
                                    reportedPercent = percent;
                                    data = CreateData();
                                    data.Download = new DownloadProgress { CurrentFileName = fileName, CurrentFileIndex = 1, TotalFiles = 1, CurrentFileProgress = percent / 100d };
                                    Report(UpdateStage.DownloadInstaller, data);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception) when (exception is HttpRequestException || exception is IOException || exception is TaskCanceledException)
            {
                throw CreateFault(UpdaterServiceFaultType.DownloadFailed, $"Installer download failed. Reason: {exception.GetType().Name} | {exception.Message}");
            }

            this._logger.LogInfo($"Installer downloaded: \"{installerPath}\".");
            return installerPath;
        }

        /// <summary>
        /// The checksum from the latest version info is the installer's SHA256, in hex of either case.
        /// </summary>
        private static void CheckInstallerIntegrity(string installerPath, string checkSum)
        {
            string fileCheckSum;
            using (FileStream stream = File.OpenRead(installerPath))
            {
                fileCheckSum = Convert.ToHexString(SHA256.HashData(stream));
            }

            if (string.Equals(fileCheckSum, checkSum.Trim(), StringComparison.OrdinalIgnoreCase) == false)
            {
                throw CreateFault(UpdaterServiceFaultType.InstallerHashMismatch, $"Installer checksum {fileCheckSum} does not match {checkSum}.");
            }
        }

        /// <summary>
        /// The trigger processes of the notifications are the app's own executables: while one runs, its files
        /// are in use. A client is shown them until they close; with no client the update gives way, and the
        /// scheduler retries it later.
        /// </summary>
        private async Task WaitForProcessesClose()
        {
            while (true)
            {
                ProcessConflict[] processConflicts = this._config.Notifications.Triggers
                    .Select(trigger => trigger.Trim())
                    .Where(trigger => trigger.Length > 0)
                    .SelectMany(trigger => Process.GetProcessesByName(Scheduler.GetProcessNameWithoutExe(trigger)))
                    .Select(process =>
                    {
                        using (process)
                        {
                            return new ProcessConflict { Id = process.Id, Name = process.ProcessName, Reason = "The application is running." };
                        }
                    })
                    .ToArray();

                if (processConflicts.Length == 0)
                {
                    return;
                }

                if (this._progress == null)
                {
                    this._cancellationReason = CancellationReason.FilesInUse;
                    throw CreateFault(UpdaterServiceFaultType.FilesInUse, "Files in use: " + string.Join(", ", processConflicts.Select(conflict => conflict.Name)) + ".");
                }

                UpdateProgressData data = CreateData();
                data.ProcessConflicts = processConflicts;
                Report(UpdateStage.WaitingForProcessesClose, data);

                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Runs the installer silently through msi.dll, with its messages taken by an external UI handler that
        /// turns them into install progress. A reboot the installer only asks for is left to the user.
        /// </summary>
        private void Install(string installerPath)
        {
            UpdateProgressData data = CreateData();
            data.Install = new InstallProgress { Phase = InstallPhase.Prepare };
            Report(UpdateStage.Install, data);

            var installerProgress = new InstallerProgress();
            // An update installs over the installed version, which the installer reports in the upgrade phases.
            installerProgress.AsUpgrade();
            int reportedPercent = -1;
            Interop.MsiInstallUIHandlerRecord handler = (context, messageType, recordHandle) =>
            {
                var message = (Interop.MsiInstallMessage)(messageType & Interop.MessageTypeMask);
                installerProgress.ProcessMessage(message, FormatRecord(recordHandle));

                int percent = (int)(installerProgress.Progress * 100);
                if (message == Interop.MsiInstallMessage.Progress && percent != reportedPercent)
                {
                    reportedPercent = percent;
                    UpdateProgressData progressData = CreateData();
                    progressData.Install = new InstallProgress { Phase = InstallPhase.Install, Progress = installerProgress.Progress };
                    Report(UpdateStage.Install, progressData);
                }

                return (int)Interop.MsiMessageResult.None;
            };

            string installerName = Path.GetFileNameWithoutExtension(installerPath);
            Interop.MsiEnableLog(Interop.MsiInstallLogMode.Verbose | Interop.MsiInstallLogMode.Info | Interop.MsiInstallLogMode.Warning | Interop.MsiInstallLogMode.Error | Interop.MsiInstallLogMode.FatalExit | Interop.MsiInstallLogMode.ActionStart | Interop.MsiInstallLogMode.ActionData | Interop.MsiInstallLogMode.PropertyDump,
                this._temporaryDirectory.GetInstallerLogFile(installerName, this._sessionId), Interop.MsiInstallLogAttributes.FlushEachLine);
            IntPtr parentWindow = IntPtr.Zero;
            Interop.MsiSetInternalUI(Interop.MsiInstallUILevel.None, ref parentWindow);
            Interop.MsiSetExternalUIRecord(handler, Interop.MsiInstallLogMode.Progress | Interop.MsiInstallLogMode.ActionStart | Interop.MsiInstallLogMode.ActionData, IntPtr.Zero, out _);

            this._logger.LogInfo($"Installing \"{installerPath}\".");
            uint result = Interop.MsiInstallProduct(installerPath, string.Empty);
            // The handler must live until the installer no longer calls it.
            GC.KeepAlive(handler);
            this._logger.LogInfo($"Installer returned {result}.");

            switch (result)
            {
                case 0:
                case ErrorSuccessRebootRequired:
                    return;
                case ErrorSuccessRebootInitiated:
                    this._isRestarting = true;
                    return;
                case ErrorInstallUserExit:
                    this._cancellationReason = CancellationReason.User;
                    throw CreateFault(UpdaterServiceFaultType.Cancelled, "The installation was cancelled.");
                case ErrorInstallAlreadyRunning:
                    throw CreateFault(UpdaterServiceFaultType.InstallationInAlreadyInProgress, "Another installation is in progress.");
                default:
                    throw new InstallException((int)result, new Win32Exception((int)result).Message);
            }
        }

        private static string FormatRecord(IntPtr recordHandle)
        {
            uint size = 0;
            var builder = new StringBuilder(string.Empty);
            // The first call gives the length without the terminating null.
            Interop.MsiFormatRecord(IntPtr.Zero, recordHandle, builder, ref size);
            size++;
            builder = new StringBuilder((int)size);
            Interop.MsiFormatRecord(IntPtr.Zero, recordHandle, builder, ref size);
            return builder.ToString();
        }
    }
}
