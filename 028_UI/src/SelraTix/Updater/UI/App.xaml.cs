/*
 * Runs a small WPF window that takes the user through one update run and passes the user's choices
 * back to it. On startup it resolves the latest version details and merges them with local
 * configuration into the header every page shows. It then shows the update page, whose command
 * runs the updater client on a worker task with this object as its progress sink. Each progress
 * report is marshalled to the UI thread, where it chooses the page to show, the status text and
 * the progress bar state, and folds in cancel requests. A manual reset event, the cancel flags and
 * the current page are state shared by the command handlers, the report handler and the window
 * events, and the window hides to a tray icon when minimized.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using SelraTix.Msi.UI;
using SelraTix.Updater.Api;
using SelraTix.Updater.Api.Config;
using Application = System.Windows.Application;
using Icon = System.Drawing.Icon;
using NotifyIcon = System.Windows.Forms.NotifyIcon;

namespace SelraTix.Updater.UI
{
	public partial class App : Application, IUpdateProgress
	{
		/// <summary>
		/// Win32 message and system command values that WndProc uses to tell a user drag from a
		/// programmatic move; SC_MASK clears the low four bits of a WM_SYSCOMMAND wParam, which the
		/// system keeps for its own use.
		/// </summary>
		private const int WM_SYSCOMMAND = 0x0112;
		private const int WM_EXITSIZEMOVE = 0x0232;
		private const int SC_MOVE = 0xF010;
		private const int SC_MASK = 0xFFF0;
		/// <summary>
		/// Switch passed first to the elevated helper started by ModifySettings, followed by one
		/// key=value setting.
		/// </summary>
		private const string ModifyConfigCommand = "-modify-config";

		/// <summary>
		/// Created signaled, so WaitIfInstallPaused returns at once until PauseInstall resets the
		/// event; UnPauseInstall sets it again.
		/// </summary>
		private readonly ManualResetEvent _pauseInstallationEvent = new(true);

		private readonly UpdaterConfig _updaterConfig = new();
		private readonly InstallerWindowViewModel _installerWindowViewModel;
		private readonly UpdateViewModel _updateViewModel;
		private readonly ProgressViewModel _progressViewModel;
		private readonly ProcessConflictsViewModel _processConflictsViewModel;
		private readonly SuccessViewModel _successViewModel;
		private readonly ErrorViewModel _errorViewModel;
		private readonly CancellationViewModel _cancellationViewModel;
		private readonly SuccessRestartViewModel _successRestartViewModel;

		/// <summary>
		/// _cancel is set when the user confirms cancelling or a report carries a cancel flag, and
		/// nothing here clears it; _canCancel turns false at InstallationCompleted and gates both
		/// cancel commands and the cancel override in Report.
		/// </summary>
		private volatile bool _cancel;
		private volatile bool _canCancel = true;
		/// <summary>
		/// Recorded when the user confirms closing conflicting processes and when the user picks an
		/// immediate restart.
		/// </summary>
		private volatile bool _closeProcesses;
		private volatile bool _isRestartRequested;
		/// <summary>
		/// Page that was showing when the cancel confirmation opened; Yes and No put it back, and
		/// Report swaps a newer page in here while the confirmation is up.
		/// </summary>
		private volatile ObservableObject? _cancellationRequestingViewModel;

		private NotifyIcon? _notifyIcon;
		private HwndSource? _hwndSource;

		/// <summary>
		/// _isMovedByUser is true only between a user-started move command and the end of that move
		/// loop; _wasMovedByUser latches once a location change happens in that span and stops
		/// SizeChanged from re-docking the window.
		/// </summary>
		private bool _wasMovedByUser;
		private bool _isMovedByUser;

		public App()
		{
			_installerWindowViewModel = new InstallerWindowViewModel
			{
				CanChangeSettings = true
			};
			_installerWindowViewModel.Settings.AutoUpdates = _updaterConfig.Scheduling.Enabled;
			_installerWindowViewModel.Settings.Notifications = _updaterConfig.Notifications.Enabled;
			// The handler is attached only after both settings are loaded from configuration, so
			// the initial values never launch the elevated settings helper.
			_installerWindowViewModel.Settings.PropertyChanged += Settings_PropertyChanged;
			_updateViewModel = new UpdateViewModel
			{
				UpdateCommand = new AsyncRelayCommand(Update)
			};
			// The progress page and the conflicts page share the Cancel/CanCancel pair, so both
			// open the same confirmation and both disable once _canCancel turns false.
			_progressViewModel = new ProgressViewModel
			{
				CancelCommand = new RelayCommand(Cancel, CanCancel)
			};
			_processConflictsViewModel = new ProcessConflictsViewModel
			{
				ConfirmCommand = new RelayCommand(CloseProcesses),
				CancelCommand = new RelayCommand(Cancel, CanCancel)
			};
			_successViewModel = new SuccessViewModel();
			_errorViewModel = new ErrorViewModel();
			_cancellationViewModel = new CancellationViewModel
			{
				YesCommand = new RelayCommand(ConfirmCancellation),
				NoCommand = new RelayCommand(RejectCancellation)
			};
			_successRestartViewModel = new SuccessRestartViewModel
			{
				RestartCommand = new RelayCommand(Restart),
				RestartLaterCommand = new RelayCommand(RestartLater)
			};

			// Everything that needs the latest version info or the window waits for Startup.
			Startup += App_Startup;
		}

		/// <summary>
		/// For each field a non-empty value from the latest version info wins and configuration
		/// fills the gaps; URLs also fall back when the latest value is not absolute. For example,
		/// a latest PublisherUrl of "help/page" is relative, so ToUri gives null and the configured
		/// publisher URL is used. Version always comes from the latest info and the logo from
		/// LoadLogo.
		/// </summary>
		private static AppInfo CreateAppInfo(UpdaterConfig config, LatestVersionInfo latestVersionInfo)
		{
			return new AppInfo
			{
				Name = !string.IsNullOrEmpty(latestVersionInfo.AppName) ? latestVersionInfo.AppName : config.App.Name,
				Publisher = !string.IsNullOrEmpty(latestVersionInfo.Publisher) ? latestVersionInfo.Publisher : config.App.Publisher,
				PublisherUrl = ToUri(latestVersionInfo.PublisherUrl) ?? ToUri(config.App.PublisherUrl),
				Version = latestVersionInfo.Version,
				VersionUrl = ToUri(latestVersionInfo.VersionUrl) ?? ToUri(config.App.VersionUrl),
				TncUrl = ToUri(latestVersionInfo.TncUrl) ?? ToUri(config.App.TncUrl),
				Description = !string.IsNullOrEmpty(latestVersionInfo.Description) ? latestVersionInfo.Description : config.App.Description,
				Logo = LoadLogo(config)
			};
		}

		/// <summary>
		/// Gives null instead of throwing for null, empty or non-absolute input, which lets callers
		/// chain fallbacks with ??.
		/// </summary>
		private static Uri? ToUri(string? uriString)
		{
			if (string.IsNullOrEmpty(uriString))
			{
				return null;
			}

			if (!Uri.TryCreate(uriString, UriKind.Absolute, out Uri? uri))
			{
				return null;
			}

			return uri;
		}

		private static byte[] LoadLogo(UpdaterConfig config)
		{
			// The configured logo path is resolved against the application base directory; if no
			// file exists there, the default icon packed into the assembly is read instead.
			string logoFile = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory)!, config.App.Logo);


			using Stream stream = File.Exists(logoFile)
				? File.Open(logoFile, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete)
				: GetResourceStream(new Uri("pack://application:,,,/Icons/DefaultAppLogo.ico"))?.Stream!;

			// A memory stream is copied out directly; any other stream, such as the opened file,
			// is buffered through a new memory stream first. The bytes are later decoded as an
			// icon for both the window and the tray.
			if (stream is MemoryStream memoryStream)
			{
				return memoryStream.ToArray();
			}

			using MemoryStream ms = new();
			stream.CopyTo(ms);
			return ms.ToArray();
		}

		private async void App_Startup(object sender, StartupEventArgs e)
		{
			// The latest version info is awaited before any window exists, so nothing is on screen
			// until it resolves.
			LatestVersionInfo latestVersionInfo = await new LatestVersionInfoResolver(_updaterConfig).Get();
			_installerWindowViewModel.Installer.AppInfo = CreateAppInfo(_updaterConfig, latestVersionInfo);
			_installerWindowViewModel.Installer.Content = _updateViewModel;

			// Topmost and hidden from the taskbar; once minimized, the tray icon is the only way
			// back to the window.
			InstallerWindow installerWindow = new InstallerWindow
			{
				DataContext = _installerWindowViewModel,
				Icon = ImageHelpers.IconToBitmapFrame(_installerWindowViewModel.Installer.AppInfo.Logo),
				ShowInTaskbar = false,
				Topmost = true
			};

			installerWindow.WithPrimaryAccent(_updaterConfig.App.PrimaryAccent);
			MainWindow = installerWindow;
			// Loaded installs the WndProc hook on the window's native handle; Closed disposes it
			// again.
			MainWindow.Loaded += MainWindow_Loaded;
			MainWindow.Closed += MainWindow_Closed;
			MainWindow.Closing += MainWindow_Closing;
			MainWindow.SizeChanged += MainWindow_SizeChanged;
			MainWindow.LocationChanged += MainWindow_LocationChanged;
			MainWindow.StateChanged += MainWindow_StateChanged;

			using MemoryStream notificationIconMemoryStream = new(_installerWindowViewModel.Installer.AppInfo.Logo);
			// Built from the same logo bytes as the window icon, and kept hidden until the window
			// is minimized.
			_notifyIcon = new NotifyIcon
			{
				Icon = new Icon(notificationIconMemoryStream),
				Visible = false,
				Text = _updaterConfig.App.Name + " Updater"
			};
			// A click shows and restores the window; MainWindow_StateChanged then hides the tray
			// icon again.
			_notifyIcon.Click += (_, _) =>
			{
				MainWindow.Show();
				MainWindow.WindowState = WindowState.Normal;
			};

			MainWindow.Show();
		}

		/// <summary>
		/// Runs the whole update on a thread-pool task so the UI thread stays free to process the
		/// reports OnReport dispatches. When the run returns, the success page is shown unless
		/// Report has already switched to the restart page.
		/// </summary>
		private async Task Update()
		{
			_progressViewModel.Status = "Preparing...";
			_progressViewModel.IsIndeterminate = true;
			_installerWindowViewModel.Installer.Content = _progressViewModel;

			try
			{
				IUpdaterClient updaterClient = new UpdaterClient(_updaterConfig);
				// The client receives this object as IUpdateProgress, and each report comes back
				// through OnReport.
				await Task.Run(() => updaterClient.Update(this));
				if (_installerWindowViewModel.Installer.Content is not SuccessRestartViewModel)
				{
					_successViewModel.Message = $"Update successful";
					_installerWindowViewModel.Installer.Content = _successViewModel;
					BringWindowForeground();
				}
			}
			catch (FaultException<UpdaterServiceFault> fault)
			{
				// A failed install that needs a restart keeps the restart screen OnReport showed.
				if (_installerWindowViewModel.Installer.Content is SuccessRestartViewModel)
				{
					return;
				}

				// Each known fault type maps to a fixed message; any other type gets the same
				// generic text as a non-fault exception below.
				_errorViewModel.Error = fault.Detail.Type switch
				{
					UpdaterServiceFaultType.LatestVersionAlreadyInstalled => $"Latest version already installed.",
					UpdaterServiceFaultType.WorkingDirectorySetupFailed => $"Updater working directory is invalid.",
					UpdaterServiceFaultType.LatestVersionCheckFailed => $"Latest version info check failed.",
					UpdaterServiceFaultType.LatestVersionInfoInvalid => $"Invalid latest version information.",
					
					UpdaterServiceFaultType.DownloadFailed => $"The download could not be completed. Please check your internet connection and try again. If the problem persists, the update may be temporarily unavailable.",
					UpdaterServiceFaultType.ExecutableHashMismatch => $"Executable integrity check failed. The updater executable appears to be corrupted or modified from its original state.",
					UpdaterServiceFaultType.InstallerHashMismatch => $"Installer integrity check failed. The installer file appears to be corrupted or modified from its original state.",
					
					UpdaterServiceFaultType.InstallationInAlreadyInProgress => $"Installation could not be started. Another installer is currently running.",
					UpdaterServiceFaultType.InstallationFailed => $"Installation could not be completed. Please save your work and restart your system if the issue persists.",
					
					UpdaterServiceFaultType.Cancelled => $"Update was cancelled by the user.",
					
					_ => $"An unexpected error occurred while performing update operation."
				};
				_installerWindowViewModel.Installer.Content = _errorViewModel;

				BringWindowForeground();
			}
			catch (Exception)
			{
				_errorViewModel.Error = $"An unexpected error occurred while performing update operation.";
				_installerWindowViewModel.Installer.Content = _errorViewModel;

				BringWindowForeground();
			}
		}

		/// <summary>
		/// Restores the window from the tray only when it is minimized; a window that is merely
		/// behind other windows is left as it is.
		/// </summary>
		private void BringWindowForeground()
		{
			if (MainWindow.WindowState == WindowState.Minimized)
			{
				MainWindow.Show();
				MainWindow.WindowState = WindowState.Normal;
			}
		}

		/// <summary>
		/// Goes back to the progress page; a later WaitingForProcessesClose report opens the
		/// conflicts page again with the processes still listed.
		/// </summary>
		private void CloseProcesses()
		{
			_closeProcesses = true;
			_installerWindowViewModel.Installer.Content = _progressViewModel;
		}

		/// <summary>
		/// Ignored once cancelling is confirmed or while the confirmation is already showing, so
		/// repeated clicks or close attempts cannot store the confirmation itself as the page to
		/// return to.
		/// </summary>
		private void Cancel()
		{
			if (_cancel)
			{
				return;
			}

			if (ReferenceEquals(_installerWindowViewModel.Installer.Content, _cancellationViewModel))
			{
				return;
			}

			// Resets the event, so WaitIfInstallPaused blocks until the user answers Yes or No.
			PauseInstall();

			_cancellationRequestingViewModel = _installerWindowViewModel.Installer.Content;
			_installerWindowViewModel.Installer.Content = _cancellationViewModel;
		}

		private bool CanCancel() => _canCancel;

		private void ConfirmCancellation()
		{
			// Set before the page is restored; from the next report on, Report shows
			// "Cancelling..." and answers Cancel while _canCancel holds.
			_cancel = true;

			// Relies on Cancel having stored the page before it opened the confirmation, the only
			// path that shows it.
			_installerWindowViewModel.Installer.Content = _cancellationRequestingViewModel!;
			_cancellationRequestingViewModel = null;

			UnPauseInstall();
		}

		/// <summary>
		/// Leaves _cancel as it was, so the run goes on from where it paused.
		/// </summary>
		private void RejectCancellation()
		{
			_installerWindowViewModel.Installer.Content = _cancellationRequestingViewModel!;
			_cancellationRequestingViewModel = null;

			UnPauseInstall();
		}

		/// <summary>
		/// Restart and RestartLater both hide the window and release the pause Report sets on
		/// reaching InstallationCompleted with the restart page; only Restart records the request.
		/// </summary>
		private void Restart()
		{
			_isRestartRequested = true;
			MainWindow.Hide();

			UnPauseInstall();
		}

		private void RestartLater()
		{
			MainWindow.Hide();

			UnPauseInstall();
		}

		/// <summary>
		/// Reports arrive on the updater client's thread; the window and its pages belong to the UI thread.
		/// </summary>
		void IUpdateProgress.OnReport(UpdateProgress progress)
		{
			// Dispatcher.Invoke is synchronous, so the reporting thread waits until Report has
			// updated the pages.
			Dispatcher.Invoke(() => Report(progress));
		}

		/// <summary>
		/// Works in three passes: the switch expression picks the page and refreshes the conflict
		/// list, the statement switch sets the status and may override the page, then the cancel
		/// flag and progress data apply. The page is then shown, or held behind the confirmation.
		/// </summary>
		private void Report(UpdateProgress progress)
		{
			UpdateProgressResponse result = UpdateProgressResponse.Continue;

			string status;
			bool isError = false;
			ObservableObject content = progress.Stage switch
			{
				UpdateStage.WaitingForProcessesClose => _processConflictsViewModel
					.With(
						vm =>
						{
							// Reconciles rows with the report: drops rows whose process id is no
							// longer reported, adds rows for new ids and keeps the rest. For
							// example, rows 10 and 20 with a report of 20 and 30 end as 20 and 30,
							// with row 20 untouched.
							vm.ProcessConflicts.RemoveAll(processConflictViewModel => progress.Data.ProcessConflicts!.All(processConflict => processConflict.Id != processConflictViewModel.ProcessId));
							vm.ProcessConflicts.AddRange(progress.Data.ProcessConflicts!.Where(processConflict => vm.ProcessConflicts.All(pc => pc.ProcessId != processConflict.Id))
								.Select(processConflict => new ProcessConflictViewModel
								{
									ProcessId = processConflict.Id,
									ProcessName = processConflict.Name,
									Reason = processConflict.Reason
								}));
							vm.Message = string.Empty;
							vm.Conflicts = progress.Data.ProcessConflicts!;
							return vm;
						}
					),
				UpdateStage.ConfirmUpdatePromptsThenUpdate => _updateViewModel,
				UpdateStage.ConfirmUpdatePromptsThenWaitingForProcessesClose => _processConflictsViewModel
					.With(
						vm =>
						{
							vm.ProcessConflicts.RemoveAll(processConflictViewModel => progress.Data.ProcessConflicts!.All(processConflict => processConflict.Id != processConflictViewModel.ProcessId));
							vm.ProcessConflicts.AddRange(progress.Data.ProcessConflicts!.Where(processConflict => vm.ProcessConflicts.All(pc => pc.ProcessId != processConflict.Id))
								.Select(processConflict => new ProcessConflictViewModel
								{
									ProcessId = processConflict.Id,
									ProcessName = processConflict.Name,
									Reason = processConflict.Reason
								}));
							vm.Message = string.Empty;
							vm.Conflicts = progress.Data.ProcessConflicts!;
							return vm;
						}
					),
				UpdateStage.Cancelled => _progressViewModel.With(vm => vm.ProcessConflicts.Clear()),
				UpdateStage.Failed => _errorViewModel
					.With(
						vm =>
						{
							// Shows the error object's text if there is one, or else the report's
							// message.
							vm.Error = progress.UpdateError?.ToString() ?? progress.Message;

							isError = true;
							status = "Cancelling...";
							result = UpdateProgressResponse.Cancel;

							return vm;
						}
					),
				_ => _progressViewModel.With(vm => vm.ProcessConflicts.Clear())
			};

			switch (progress.Stage)
			{
				case UpdateStage.ResolveInstalledAppInfo:
					status = "Resolving installed app info...";
					break;
				case UpdateStage.WaitingForProcessesClose:
					status = $"Waiting for processes to close...";
					break;
				case UpdateStage.CheckLatestVersionInfo:
					status = "Checking latest version info...";
					break;
				case UpdateStage.IsNewerVersionAvailable:
					status = $"Newer version available: {progress.Data.UpdateCheckResult!.CurrentVersion} → {progress.Data.UpdateCheckResult!.LatestVersion}";
					break;
				case UpdateStage.PreviewTncAndLatestVersionInfo:
				case UpdateStage.WaitingForUserConfirmationForUpdate:
					status = $"New version {progress.Data.UpdateCheckResult!.LatestVersion} available ({progress.Data.UpdateCheckResult.CurrentVersion} installed)";
					break;
				case UpdateStage.CheckArtifactIntegrity:
					status = "Checking artifact integrity...";
					break;
				case UpdateStage.DownloadInstaller:
					result = UpdateProgressResponse.Continue;
					status = $"Downloading update {progress.Data.Download!.CurrentFileName} ({progress.Data.Download.CurrentFileIndex} of {progress.Data.Download.TotalFiles} files) ...";
					break;
				case UpdateStage.AcquiringInstallationLock:
					status = $"Waiting for other installations of '{progress.Data.App!.Name}' to finish...";
					break;
				case UpdateStage.DetectInstallationConflicts:
					status = "Analyzing changes...";
					break;
				case UpdateStage.RepairPrerequisitesThenWaitingForProcessesClose:
					status = $"Repairing Prerequisites...";
					break;
				case UpdateStage.RepairPrerequisites:
					status = $"Repairing Prerequisites...";
					break;
				case UpdateStage.ConfirmatoryUpdatePromptsConfirmed:
					status = $"All confirmatory update prompts confirmed.";
					break;
				case UpdateStage.ConfirmatoryUpdatePromptsTimedOut:
				case UpdateStage.ConfirmatoryUpdatePromptsCancelled:
					// A timed-out or cancelled confirmation prompt cancels the run only while
					// cancelling is still allowed; after InstallationCompleted it just shows
					// "Installing...".
					if (_canCancel)
					{
						status = $"Cancelling...";
						isError = true;
						content = _progressViewModel;
						result = UpdateProgressResponse.Cancel;
					}
					else
					{
						status = $"Installing...";
					}

					break;
				case UpdateStage.Install:
					status = progress.Message ?? "Installing...";
					break;
				case UpdateStage.Committing:
					status = $"Finalizing ...";
					break;
				case UpdateStage.Rollback:
					status = $"Rolling back ...";
					break;
				case UpdateStage.RegisterNotifications:
					status = $"Registering notifications...";
					break;
				case UpdateStage.InstallationCompleted:
					status = $"Finalized";

					result = UpdateProgressResponse.Continue;
					// From here on CanCancel is false, so MainWindow_Closing no longer intercepts
					// closing and the cancel override below is skipped.
					_canCancel = false;
					break;
				case UpdateStage.Failed:
					// Only an install failure whose short message is exactly the restart-required
					// text moves to the restart page; other failures keep the error page chosen
					// above.
					if (progress.UpdateError is InstallException installException)
					{
						status = $"Installation failed.";

						if (installException.ShortMessage == "The computer must be restarted for the configuration changes made to Windows Installer to take effect.")
						{
							content = _successRestartViewModel;
						}
					}
					else
					{
						status = $"Update failed.";
					}

					break;
				case UpdateStage.Cancelled:
					status = $"Cancelled.";

					result = UpdateProgressResponse.Cancel;
					break;
				default:
					status = progress.Message!;
					break;
			}

			// A cancel flag from any report is added to the user's choice. It only takes effect
			// while cancelling is still allowed.
			_cancel = _cancel || progress.Data.Cancel;

			// The override replaces any page chosen above, including the error or restart page,
			// with the progress page.
			if (_cancel && _canCancel)
			{
				status = $"Cancelling...";
				isError = true;
				content = _progressViewModel;
				result = UpdateProgressResponse.Cancel;
			}

			// Takes the current file's download progress when download data is present, and
			// install progress only in the Install phase; in all other cases the bar is
			// indeterminate with value 0.
			double progressValue = 0;
			bool isIndeterminate = false;
			if (progress.Data.Download != null)
			{
				progressValue = progress.Data.Download.CurrentFileProgress;
			}
			else if (progress.Data.Install != null)
			{
				if (progress.Data.Install.Phase == InstallPhase.Install)
				{
					progressValue = progress.Data.Install.Progress;
				}
				else
				{
					isIndeterminate = true;
				}
			}
			else
			{
				isIndeterminate = true;
			}

			_progressViewModel.Status = status;
			_progressViewModel.Progress = progressValue;
			_progressViewModel.IsIndeterminate = isIndeterminate;
			_progressViewModel.IsError = isError;

			// While the confirmation is up, the new page is stored for Yes or No to restore
			// instead of replacing the dialog.
			if (ReferenceEquals(_installerWindowViewModel.Installer.Content, _cancellationViewModel))
			{
				_cancellationRequestingViewModel = content;
			}
			else
			{
				_installerWindowViewModel.Installer.Content = content;
			}


			// Pages that need the user's answer are brought back from the tray.
			if (_installerWindowViewModel.Installer.Content is ProcessConflictsViewModel or SuccessRestartViewModel)
			{
				BringWindowForeground();
			}

			// Holds the pause after completion on the restart page until Restart or RestartLater
			// releases it.
			if (_installerWindowViewModel.Installer.Content is SuccessRestartViewModel && progress.Stage == UpdateStage.InstallationCompleted)
			{
				PauseInstall();
			}
		}

		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			_hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(MainWindow).Handle);
			_hwndSource.AddHook(WndProc);
		}

		private void MainWindow_Closed(object? sender, EventArgs e)
		{
			_hwndSource?.Dispose();
		}

		/// <summary>
		/// Closing is blocked while the confirmation is open. On a cancellable page whose cancel
		/// command is enabled, a close becomes a cancel request that opens the confirmation; any
		/// other page, or any page after completion, closes normally.
		/// </summary>
		private void MainWindow_Closing(object? sender, CancelEventArgs e)
		{
			if (ReferenceEquals(_installerWindowViewModel.Installer.Content, _cancellationViewModel))
			{
				e.Cancel = true;
				return;
			}

			if (_installerWindowViewModel.Installer.Content is ICancellableViewModel cancellableViewModel)
			{
				if (cancellableViewModel.CancelCommand.CanExecute(null))
				{
					e.Cancel = true;
					cancellableViewModel.CancelCommand.Execute(null);
				}
			}
		}

		private void MainWindow_LocationChanged(object? sender, EventArgs e)
		{
			// Only location changes inside a user-started move set the latch; moves made by
			// SizeChanged happen outside that span.
			if (_isMovedByUser)
			{
				_wasMovedByUser = true;
			}
		}

		private void MainWindow_SizeChanged(object? sender, SizeChangedEventArgs e)
		{
			// The work area's shortfall from the primary screen is taken as the taskbar size, and
			// the window is docked 10 pixels inside the bottom-right corner. For example, a
			// 1920x1080 screen with a 1920x1040 work area and a 400x300 window gives Left 1510 and
			// Top 730. After a user move, only positions past that corner are clamped.
			double taskbarWidthOnX = SystemParameters.PrimaryScreenWidth - SystemParameters.WorkArea.Width;
			double taskbarHeightOnY = SystemParameters.PrimaryScreenHeight - SystemParameters.WorkArea.Height;

			double windowBoundaryX = SystemParameters.PrimaryScreenWidth - taskbarWidthOnX - MainWindow.ActualWidth - 10;
			double windowBoundaryY = SystemParameters.PrimaryScreenHeight - taskbarHeightOnY - MainWindow.ActualHeight - 10;
			if (_wasMovedByUser)
			{
				if (MainWindow.Left >= windowBoundaryX)
				{
					MainWindow.Left = windowBoundaryX;
				}

				if (MainWindow.Top >= windowBoundaryY)
				{
					MainWindow.Top = windowBoundaryY;
				}
			}
			else
			{
				MainWindow.Left = windowBoundaryX;
				MainWindow.Top = windowBoundaryY;
			}
		}

		private void MainWindow_StateChanged(object? sender, EventArgs e)
		{
			// Minimizing hides the window to the tray; any other state hides the tray icon.
			if (MainWindow.WindowState == WindowState.Minimized)
			{
				MainWindow.Hide();
				_notifyIcon!.Visible = true;
			}
			else
			{
				_notifyIcon!.Visible = false;
			}
		}

		/// <summary>
		/// Tracks whether a move loop was started by the user; it returns zero without setting
		/// handled, so every message still gets default processing.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			switch (msg)
			{
				case WM_SYSCOMMAND:
					// Masking drops the system bits, so both the menu and drag forms of SC_MOVE
					// match.
					if ((wParam.ToInt32() & SC_MASK) == SC_MOVE)
					{
						_isMovedByUser = true;
					}

					break;
				case WM_EXITSIZEMOVE:
					_isMovedByUser = false;
					break;
			}

			return IntPtr.Zero;
		}

		private void PauseInstall()
		{
			_pauseInstallationEvent.Reset();
		}

		private void UnPauseInstall()
		{
			_pauseInstallationEvent.Set();
		}

		/// <summary>
		/// Blocks the calling thread while the event is reset by PauseInstall.
		/// </summary>
		private void WaitIfInstallPaused()
		{
			_pauseInstallationEvent.WaitOne();
		}

		/// <summary>
		/// Each toggle writes one setting through the elevated helper. If starting it throws, the
		/// toggle is flipped back with the handler detached, so the revert does not start another
		/// helper.
		/// </summary>
		private void Settings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(SettingsViewModel.AutoUpdates))
			{
				try
				{
					string command = "Scheduling.Enabled=" + _installerWindowViewModel.Settings.AutoUpdates.ToString().ToLower();
					ModifySettings(command);
				}
				catch
				{
					try
					{
						_installerWindowViewModel.Settings.PropertyChanged -= Settings_PropertyChanged;
						_installerWindowViewModel.Settings.AutoUpdates = !_installerWindowViewModel.Settings.AutoUpdates;
					}
					finally
					{
						_installerWindowViewModel.Settings.PropertyChanged += Settings_PropertyChanged;
					}
				}
			}
			else if (e.PropertyName == nameof(SettingsViewModel.Notifications))
			{
				try
				{
					string command = "Notifications.Enabled=" + _installerWindowViewModel.Settings.Notifications.ToString().ToLower();
					ModifySettings(command);
				}
				catch
				{
					try
					{
						_installerWindowViewModel.Settings.PropertyChanged -= Settings_PropertyChanged;
						_installerWindowViewModel.Settings.Notifications = !_installerWindowViewModel.Settings.Notifications;
					}
					finally
					{
						_installerWindowViewModel.Settings.PropertyChanged += Settings_PropertyChanged;
					}
				}
			}
		}

		/// <summary>
		/// Starts the updater executable in the base directory with the runas verb, which asks for
		/// elevation and needs UseShellExecute. The process handle is disposed at once without
		/// waiting, so only a failure to start, such as a declined elevation prompt, reaches the
		/// caller.
		/// </summary>
		private void ModifySettings(string command)
		{
			ProcessStartInfo startInfo = new();
			startInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelraTix.Updater.exe");
			startInfo.Arguments = $"{ModifyConfigCommand} {command}";
			startInfo.Verb = "runas";
			startInfo.UseShellExecute = true;

			using Process? _ = Process.Start(startInfo);
		}
	}

	/// <summary>
	/// Model for the update prompt page; App sets its command to Update.
	/// </summary>
	public class UpdateViewModel : ObservableObject, ISettingsViewModelAware
	{
		private ICommand? _updateCommand;

		public ICommand? UpdateCommand
		{
			get => _updateCommand;
			set => SetProperty(ref _updateCommand, value);
		}
	}
}
