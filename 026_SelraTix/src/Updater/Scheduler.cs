/*
 * Windows service that keeps an application up to date in two ways. A timer periodically asks
 * LatestVersionInfoResolver for the latest version; when it is newer, the service runs or joins a
 * separate -updater process, waits for it, and uses its exit code to stop, retry sooner, or
 * reschedule. A WMI watcher reacts to configured trigger processes starting and, when an update
 * exists, shows the UI executable in that user's session. The same instance answers StartUpdate
 * over a named pipe, and config file edits reapply both mechanisms after a 250 ms debounce.
 */
using SelraTix.Updater.Api;
using SelraTix.Updater.Api.Config;
using SelraTix.Updater.Helpers;
using SelraTix.WinTrust;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace SelraTix.Updater
{
    /// <summary>
    /// Single instance mode makes the ServiceHost use this very service object, and Multiple
    /// concurrency lets pipe calls run in parallel, which is why StartOrFindUpdateProcess takes a
    /// lock.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class Scheduler : ServiceBase, IScheduler
    {
        private readonly Timer _scheduler;
        private readonly ManagementEventWatcher _managementEventWatcher;
        /// <summary>
        /// Serialises WMI event handling so that the 10 second throttle and the existing-UI check
        /// see each other's results.
        /// </summary>
        private readonly SemaphoreSlim _pushNotificationLock;
        private readonly SemaphoreSlim _configFileWatcherLock;
        /// <summary>
        /// Makes the search-then-launch sequence in StartOrFindUpdateProcess atomic, so two callers
        /// cannot both start an -updater process.
        /// </summary>
        private readonly object _updateLock;

        private UpdaterConfig _config;
        private TemporaryFileManager _temporaryFileManager;
        private FileLogger _logger;
        private LatestVersionInfoResolver _latestVersionInfoResolver;
        private ServiceHost _serviceHost;
        private FileSystemWatcher _configFileWatcher;
        private CancellationTokenSource _configFileWatcherCts;

        /// <summary>
        /// Read and written only under lock (_scheduler). While it is true, ConfigureScheduler
        /// returns without touching the timer, so a config edit cannot restart the timer
        /// mid-update.
        /// </summary>
        private bool _isUpdating = false;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first trigger always passes the 10 second throttle.
        /// </summary>
        private DateTime _lastProcessLaunchTime;

        public Scheduler()
        {
            this._scheduler = new Timer();
            this._managementEventWatcher = new ManagementEventWatcher();
            this._pushNotificationLock = new SemaphoreSlim(1);
            this._configFileWatcherLock = new SemaphoreSlim(1);
            this._updateLock = new object();
        }

        /// <summary>
        /// Called over the named pipe. Returns the session id of the running or newly launched
        /// updater and disposes only the local Process object; the updater process itself keeps
        /// running.
        /// </summary>
        public string StartUpdate()
        {
            (Process process, string sessionId) = StartOrFindUpdateProcess();

            using (process)
            {
                return sessionId;
            }
        }

        /// <summary>
        /// Order matters: directories must exist before the logger writes into LogsDirectory, and
        /// the signature check runs before the pipe endpoint opens, so an untrusted executable
        /// never accepts calls. A directory failure throws out of OnStart.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            this._config = new UpdaterConfig();
            this._temporaryFileManager = new TemporaryFileManager(this._config);
            bool result = this._temporaryFileManager.TryCreateDirectories(out string errorMessage);

            if (result == false)
            {
                throw new FaultException<UpdaterServiceFault>(new UpdaterServiceFault(UpdaterServiceFaultType.CreateDirectoryFailed), errorMessage);
            }

            string updaterExePath = Environment.ProcessPath;

            this._config = new UpdaterConfig();
            this._logger = new FileLogger(Path.Combine(this._temporaryFileManager.LogsDirectory, "scheduler.log"), this._config.App.Id, 5 * 1024 * 1024);
            this._latestVersionInfoResolver = new LatestVersionInfoResolver(this._config);
            this._logger.LogInfo("Starting.");

            bool isSigned = WinTrustVerifier.IsTrusted(updaterExePath);
            if (isSigned == false)
            {
                this._logger.LogError("Startup cancelled due to an untrusted digital signature on the updater executable.");
                // Stopping from inside OnStart and returning skips the endpoint, watchers and
                // timer setup, so OnStop runs with those fields still null.
                this.ExitCode = 1;
                this.Stop();

                return;
            }

            // The pipe name is keyed by the app id, so each app's scheduler gets its own pipe.
            string baseAddress = $"net.pipe://localhost/{this._config.App.Id}-Scheduler";
            this._logger.LogInfo($"Starting service host: {baseAddress}");

            this._serviceHost = new ServiceHost(this, new Uri(baseAddress));
            this._serviceHost.AddServiceEndpoint(typeof(IScheduler), new NetNamedPipeBinding(), string.Empty);
            this._serviceHost.Open();

            ConfigureNotifications();
            ConfigureScheduler();

            this._logger.LogInfo("Started.");

            // Watches only the config file's own name in its directory. Size and LastWrite changes
            // raise Changed, often several times per save, and OnConfigFileChanged debounces them.
            this._configFileWatcher = new FileSystemWatcher(Path.GetDirectoryName(this._config.FilePath))
            {
                NotifyFilter = NotifyFilters.Size | NotifyFilters.LastWrite,
                Filter = Path.GetFileName(this._config.FilePath),
                EnableRaisingEvents = true
            };

            this._configFileWatcher.Changed += OnConfigFileChanged;
        }

        /// <summary>
        /// Every part is either null-checked or always created, so this works after a partial
        /// OnStart. The temporary directories are cleaned up last, after the logger that writes
        /// into them is disposed.
        /// </summary>
        protected override void OnStop()
        {
            this._logger.LogInfo("Stopping.");

            this._configFileWatcher?.Dispose();
            if (this._configFileWatcher != null)
            {
                this._configFileWatcher.Changed -= OnConfigFileChanged;
            }
            this._configFileWatcher = null;

            this._scheduler.Dispose();
            this._scheduler.Elapsed -= SchedulerTimer_Elapsed;

            this._managementEventWatcher.Dispose();
            this._managementEventWatcher.EventArrived -= ManagementEventWatcher_EventArrived;

            // A faulted host cannot be closed gracefully, so it is aborted instead.
            if (this._serviceHost?.State == CommunicationState.Faulted)
            {
                this._serviceHost?.Abort();
            }
            else
            {
                this._serviceHost?.Close();
            }

            this._serviceHost = null;

            this._logger?.LogInfo("Stopped.");
            this._logger?.Dispose();
            this._logger = null;

            this._temporaryFileManager?.Cleanup();
            this._temporaryFileManager = null;
        }

        /// <summary>
        /// Builds a WMI event query that polls once per second for new Win32_Process instances
        /// whose Name matches any trigger, each normalised to end in a single .exe; backslashes and
        /// quotes are escaped for WQL. Example: ["app", "Tool.EXE"] gives AND (TargetInstance.Name
        /// = 'app.exe' OR TargetInstance.Name = 'Tool.exe'). An empty array would give AND (),
        /// which is why ConfigureNotifications checks for at least one trigger.
        /// </summary>
        private static string CreateInstanceCreationWatcherQuery(string[] processNames)
        {
            var triggerProcessNames = new StringBuilder();
            triggerProcessNames.Append($"AND (");

            int count = processNames.Length;
            for (int i = 0; i < count; i++)
            {
                string processName = $"{GetProcessNameWithoutExe(processNames[i])}.exe";

                triggerProcessNames.Append($"TargetInstance.Name = '{processName.Replace(@"\", @"\\").Replace("'", @"\'")}'");
                if (i < count - 1)
                {
                    triggerProcessNames.Append($" OR ");
                }
            }

            triggerProcessNames.Append($")");

            return $"SELECT * FROM __InstanceCreationEvent WITHIN 1 WHERE TargetInstance ISA 'Win32_Process' {triggerProcessNames}";
        }

        internal static string GetProcessNameWithoutExe(string processName)
        {
            return Regex.Replace(processName, @"\.exe$", string.Empty, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Returns true only when both strings parse as System.Version and the installed one is
        /// strictly lower. For example, 1.2 against 1.10 counts as an update, because the parts
        /// compare as numbers; any unparsable value means no update.
        /// </summary>
        internal static bool IsUpdateAvailable(string currentVersionString, string latestVersionString)
        {
            if (Version.TryParse(latestVersionString, out Version latestVersion) == false)
            {
                return false;
            }

            if (Version.TryParse(currentVersionString, out Version installedVersion) == false)
            {
                return false;
            }

            return installedVersion < latestVersion;
        }

        /// <summary>
        /// Under _updateLock, WMI looks for a process of this same executable with -updater in its
        /// command line and reuses the first match. The session id is the trimmed text after
        /// -updater, so "...exe" -updater abc gives abc. If no match exists, the pid has exited, or
        /// the command line can't be read, a new updater starts with a fresh GUID. The caller owns
        /// the returned Process.
        /// </summary>
        private (Process process, string sessionId) StartOrFindUpdateProcess()
        {
            lock (this._updateLock)
            {
                string exePath = Environment.ProcessPath;

                // Search for an existing update process executed by the app's executable. Note that
                // when the system launches a service it merely executes the service executable
                // source code, spawning a process with the exact same command line as the service.
                // Therefore the process search must be restricted to the "-updater" argument.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProcessId, CommandLine FROM Win32_Process WHERE " +
                    $"ExecutablePath = '{exePath.Replace(@"\", @"\\").Replace("'", @"\'")}' AND " +
                    "CommandLine LIKE '%-updater%'"))
                {
                    using (ManagementObjectCollection collection = searcher.Get())
                    {
                        using (ManagementObject process = collection.Cast<ManagementObject>().FirstOrDefault())
                        {
                            Process startedProcess = null;
                            string sessionId = null;

                            if (process != null)
                            {
                                string pidString = process["ProcessId"]?.ToString();
                                string commandLine = process["CommandLine"]?.ToString();

                                if (string.IsNullOrEmpty(pidString) == false && int.TryParse(pidString, out int pid))
                                {
                                    try
                                    {
                                        startedProcess = Process.GetProcessById(pid);
                                        sessionId = commandLine.Substring(commandLine.IndexOf("-updater")).Substring("-updater".Length).Trim();
                                    }
                                    catch { }
                                }
                            }

                            if (startedProcess == null)
                            {
                                sessionId = Guid.NewGuid().ToString();
                                startedProcess = ProcessHelpers.CreateProcess(exePath, $"-updater {sessionId}");
                            }

                            return (startedProcess, sessionId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Locks the watcher so overlapping reconfigurations don't interleave. The watcher is
        /// always stopped and unsubscribed first, so the handler is attached at most once, and it
        /// is re-armed only when notifications are enabled with at least one trigger.
        /// </summary>
        private void ConfigureNotifications()
        {
            lock (this._managementEventWatcher)
            {
                this._managementEventWatcher.Stop();
                this._managementEventWatcher.EventArrived -= ManagementEventWatcher_EventArrived;

                if (this._config.Notifications.Enabled && (this._config.Notifications.Triggers?.Length > 0))
                {
                    string query = CreateInstanceCreationWatcherQuery(this._config.Notifications.Triggers);

                    this._managementEventWatcher.Query = new EventQuery(query);
                    this._managementEventWatcher.EventArrived += ManagementEventWatcher_EventArrived;
                    this._managementEventWatcher.Start();

                    this._logger.LogInfo("Notifications are enabled.");
                }
                else
                {
                    this._logger.LogInfo("Notifications are disabled.");
                }
            }
        }

        /// <summary>
        /// This is async void, so every exception must be caught here. The catch logs the error and
        /// finally releases the semaphore; otherwise later events would wait forever.
        /// </summary>
        private async void ManagementEventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            await this._pushNotificationLock.WaitAsync();

            try
            {
                if (this._config.Notifications.Enabled == false)
                {
                    return;
                }

                using (ManagementBaseObject process = (ManagementBaseObject)e.NewEvent["TargetInstance"])
                {
                    string processName = process["Name"].ToString();
                    this._logger.LogInfo($"Process launched: \"{processName}\". Checking for updates.");

                    // A launch within 10 seconds of the last accepted one is dropped: a trigger 4
                    // s after it is ignored, while one 11 s after it goes through.
                    if ((DateTime.Now - this._lastProcessLaunchTime).TotalSeconds <= 10)
                    {
                        this._logger.LogInfo($"Process launch ignored. The minimum interval between notification triggers is 10 seconds.");
                        return;
                    }

                    this._lastProcessLaunchTime = DateTime.Now;

                    // A running SelraTix.Updater.UI process means a notification is already
                    // showing, so no second one is launched.
                    using (Process notificationProcess = Process.GetProcessesByName("SelraTix.Updater.UI").FirstOrDefault())
                    {
                        if (notificationProcess != null)
                        {
                            this._logger.LogInfo($"Existing notification detected.");
                            return;
                        }

                        this._logger.LogInfo("Requesting latest version info.");
                        LatestVersionInfo latestInfo = await this._latestVersionInfoResolver.Get();

                        if (IsUpdateAvailable(this._config.App.Version, latestInfo.Version))
                        {
                            this._logger.LogInfo("Update available. Sending notification.");

                            string uiExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelraTix.Updater.UI.exe");
                            // The UI starts in the session of the process that raised the event,
                            // so it appears to the user who launched that process.
                            uint userSessionId = uint.Parse(process["SessionId"].ToString());

                            ProcessHelpers.CreateProcessAsUser($"\"{uiExePath}\"", userSessionId);
                        }
                        else
                        {
                            this._logger.LogInfo("Application is up to date.");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this._logger.LogError($"Failed to send notification. Reason: {exception.GetType().Name} | {exception.Message}");
            }
            finally
            {
                this._pushNotificationLock.Release();
            }
        }

        /// <summary>
        /// An explicit interval wins; otherwise InitialDelay is used, or else Interval when it is
        /// positive. For example, with no argument, no InitialDelay and an Interval of 3600000, the
        /// next check is in 3600000 ms, while an Interval of 0 leaves the timer stopped. A config
        /// change therefore restarts the countdown from InitialDelay when one is set. Nothing
        /// happens while an update runs, since SchedulerTimer_Elapsed reschedules itself when the
        /// update finishes.
        /// </summary>
        private void ConfigureScheduler(int? interval = null)
        {
            lock (this._scheduler)
            {
                if (this._isUpdating == true)
                {
                    return;
                }

                this._scheduler.Stop();
                this._scheduler.Elapsed -= SchedulerTimer_Elapsed;

                if (this._config.Scheduling.Enabled)
                {
                    interval ??= this._config.Scheduling.InitialDelay ?? (this._config.Scheduling.Interval > 0 ? this._config.Scheduling.Interval.Value : null);
                    if (interval > 0)
                    {
                        this._scheduler.Interval = interval.Value;
                        this._scheduler.Elapsed += SchedulerTimer_Elapsed;
                        this._scheduler.Start();

                        this._logger.LogInfo("Scheduling is enabled.");
                        this._logger.LogInfo($"Next update check scheduled after {interval.Value}ms.");
                    }
                    else
                    {
                        this._logger.LogInfo("Scheduling intervals are not configured.");
                    }
                }
                else
                {
                    this._logger.LogInfo("Scheduling is disabled.");
                }
            }
        }

        /// <summary>
        /// Stopping the timer and setting _isUpdating happen inside the same lock that
        /// ConfigureScheduler uses, so a config change during the check can neither restart the
        /// timer nor subscribe the handler twice. The timer is re-armed only at the end, based on
        /// the updater's exit code.
        /// </summary>
        private async void SchedulerTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (this._scheduler)
            {
                this._scheduler.Stop();

                if (this._config.Scheduling.Enabled == false)
                {
                    return;
                }

                this._isUpdating = true;
            }

            int exitCode = default;
            try
            {
                this._logger.LogInfo("Requesting latest version info.");
                LatestVersionInfo latestInfo = await this._latestVersionInfoResolver.Get();

                if (IsUpdateAvailable(this._config.App.Version, latestInfo.Version))
                {
                    this._logger.LogInfo("Update available. Starting update from scheduled task.");

                    // Blocks this thread until the updater exits, reusing one already started
                    // through StartUpdate if there is one.
                    using (Process process = StartOrFindUpdateProcess().process)
                    {
                        process.WaitForExit();

                        exitCode = process.ExitCode;
                        this._logger.LogInfo("Update completed successfully.");
                    }
                }
                else
                {
                    this._logger.LogInfo("Application is up to date.");
                }
            }
            catch
            {
                // Any failure, including a failed version request, is recorded as exit code 1
                // before the switch below.
                exitCode = 1;
                this._logger.LogError($"Update failed. Exit code: {exitCode}.");
            }
            finally
            {
                lock (this._scheduler)
                {
                    this._isUpdating = false;
                }
            }

            // The updater's exit code is read as an UpdaterServiceFaultType. Restarting stops this
            // service with that code, Timeout and FilesInUse retry after RetryInterval, and
            // anything else waits the normal Interval; a null interval falls back to the defaults
            // in ConfigureScheduler.
            switch ((UpdaterServiceFaultType)exitCode)
            {
                case UpdaterServiceFaultType.Restarting:
                    this.ExitCode = exitCode;
                    this.Stop();
                    break;
                case UpdaterServiceFaultType.Timeout:
                case UpdaterServiceFaultType.FilesInUse:
                    ConfigureScheduler(this._config.Scheduling.RetryInterval);
                    break;
                default:
                    ConfigureScheduler(this._config.Scheduling.Interval);
                    break;
            }
        }

        /// <summary>
        /// Debounces bursts of Changed events: each call cancels the previous 250 ms wait, so only
        /// the last event in a burst reaches reconfiguration. The semaphore keeps reconfigurations
        /// from overlapping.
        /// </summary>
        private async void OnConfigFileChanged(object sender, FileSystemEventArgs args)
        {
            CancellationToken cancellationToken;
            lock (this._configFileWatcherLock)
            {
                this._configFileWatcherCts?.Cancel();
                this._configFileWatcherCts = new CancellationTokenSource();
                cancellationToken = this._configFileWatcherCts.Token;
            }

            try
            {
                // A superseded wait throws TaskCanceledException, which the catch below turns into
                // a quiet return.
                await Task.Delay(250, cancellationToken);
            }
            catch
            {
                return;
            }

            await this._configFileWatcherLock.WaitAsync();

            try
            {
                this._logger.LogInfo("Config file modified.");

                ConfigureNotifications();
                ConfigureScheduler();
            }
            finally
            {
                this._configFileWatcherLock.Release();
            }
        }
    }
}
