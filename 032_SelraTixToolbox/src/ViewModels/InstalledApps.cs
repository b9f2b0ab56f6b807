/*
 * Builds the bound list of installed applications from the Windows uninstall registry keys and
 * from MSIX packages, and supports copying uninstall commands and exporting logos for the selected
 * entries. ReadApps runs on a queueable worker with a cancellation token. It snapshots the last
 * complete result as a baseline, clears the UI list, and first fills the component-executable and
 * upgrade-code maps that later Win32 lookups read. It then reads Win32 and MSIX entries, each
 * added through the UI dispatcher, and waits for every add before querying the app library.
 * Baseline entries that are missing from the new read are re-added and marked Removed.
 */
using SelraTix.AppLibrary;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.Toolbox.UI;
using SelraTix.Toolbox.UI.InstalledApps;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Converters;
using SelraTix.Toolbox.Helpers;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Win32Environment = System.Environment;

namespace SelraTix.Toolbox.ViewModels
{
	partial class InstalledApps : ObservableObject
	{
		#region Constants
		/// <summary>
		/// Read twice, under HKLM with the 64-bit view flag and under HKCU with no view; within
		/// this class the view value only feeds ReadWin32Platform.
		/// </summary>
		private const string InstalledAppRegistrySubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
		/// <summary>
		/// The 32-bit uninstall list, read under HKLM and tagged with the 32-bit view so that
		/// ReadWin32Platform can report its platform.
		/// </summary>
		private const string InstalledAppX86RegistrySubKey = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
		/// <summary>
		/// Each child of this key is expected to hold a Components subkey. Its component subkeys
		/// carry value names in the packed GUID form that ToShortInstallerGuid produces, with file
		/// paths as data.
		/// </summary>
		private const string InstallerUserDataSubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData";
		/// <summary>
		/// Relative to HKEY_CLASSES_ROOT and keyed by packed product code; if such a key exists,
		/// the uninstall entry is classed as MSI.
		/// </summary>
		private const string InstallerProductSubKey = @"Installer\Products";
		private const string HKCUInstallerProductSubKey = @"SOFTWARE\Microsoft\Installer\Products";
		/// <summary>
		/// Relative to HKEY_USERS for the S-1-5-18 account; a product key found here makes
		/// ReadWin32InstalledAs return "System".
		/// </summary>
		private const string HKEYSystemInstallerProductSubKey = @"S-1-5-18\Software\Microsoft\Installer\Products";
		/// <summary>
		/// Under HKEY_CLASSES_ROOT each subkey name is a packed upgrade code, and its value names
		/// are packed product codes.
		/// </summary>
		private const string InstallerUpgradeCodesSubKey = @"Installer\UpgradeCodes";
		#endregion

		#region Fields
		/// <summary>
		/// Folders that may never be returned as a derived install location. The set is
		/// case-insensitive and read-only once the constructor has filled it.
		/// </summary>
		private readonly IReadOnlyCollection<string> _invalidInstallLocationPaths;
		/// <summary>
		/// Maps a packed product GUID to the .exe paths found under its installer components.
		/// ReadComponentsAndUpgradeCodes fills it before any Win32 entry is read, and
		/// ReadInstallLocation reads it.
		/// </summary>
		private readonly IDictionary<string, List<string>> _executablesByProductGuid;
		/// <summary>
		/// Maps a packed product code to a packed upgrade code. If a product appears under several
		/// upgrade-code keys, the last one assigned wins.
		/// </summary>
		private readonly IDictionary<string, string> _upgradeCodesByProductGuid;
		/// <summary>
		/// The collection the view binds to; Clear and Add on it run through the UI dispatcher.
		/// </summary>
		private readonly ObservableCollection<InstalledApp> _apps;
		private readonly Func<string, object, bool> _filter;
		/// <summary>
		/// Runs the body of ReadApps and hands it the cancellation token that every read step
		/// checks.
		/// </summary>
		private readonly QueueableWorker _readAppsTask;
		/// <summary>
		/// Baseline copied from _postReadApps at the start of each read and keyed by CreateAppId.
		/// It is empty on the first read, so no entry is flagged Added then.
		/// </summary>
		private readonly IDictionary<string, InstalledApp> _preReadApps;
		/// <summary>
		/// Result of the last read that ran to the end, including the Removed entries carried over.
		/// Those entries therefore reach the next baseline, and because their state is not Normal
		/// they come back as Added if they reappear.
		/// </summary>
		private readonly IDictionary<string, InstalledApp> _postReadApps;
		private readonly Windows.Management.Deployment.PackageManager _packageManager;
		private readonly AppLibrarySearchService _appLibrarySearchService;
		private readonly IUIDispatcher _uiDispatcher;
		/// <summary>
		/// Null when the icon file is missing next to the program.
		/// </summary>
		private readonly byte[] _defaultIcon;

		[ObservableProperty]
		private InstalledApp _selectedApp;
		[ObservableProperty]
		private IEnumerable _selectedApps;
		[ObservableProperty]
		private int _progressTotal;
		[ObservableProperty]
		private int _progressCurrent;
		[ObservableProperty]
		private bool _isLoading;
		#endregion

		#region Constructors
		/// <summary>
		/// Takes the package manager used for the MSIX queries, the app-library search service and
		/// the UI dispatcher. It builds the forbidden-path set, loads the default icon and starts
		/// the first read at once.
		/// </summary>
		public InstalledApps(Windows.Management.Deployment.PackageManager packageManager, AppLibrarySearchService appLibrarySearchService, IUIDispatcher uiDispatcher)
		{
			_packageManager = packageManager;
			_uiDispatcher = uiDispatcher;
			_appLibrarySearchService = appLibrarySearchService;
			_executablesByProductGuid = new Dictionary<string, List<string>>();
			_upgradeCodesByProductGuid = new Dictionary<string, string>();
			_preReadApps = new Dictionary<string, InstalledApp>();
			_postReadApps = new Dictionary<string, InstalledApp>();
			_apps = new ObservableCollection<InstalledApp>();
			_filter = FilterApps;
			_readAppsTask = new QueueableWorker();

			var invalidInstallLocationPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			invalidInstallLocationPaths.Add(Win32Environment.GetFolderPath(Win32Environment.SpecialFolder.Windows));

			// The parent of the Windows folder is added in two forms. For example "C:\Windows"
			// gives "C:\" and also "C:", the form that GetLongestCommonPath produces when it joins
			// split path segments.
			var windowsDirectoryPath = Path.GetDirectoryName(Win32Environment.GetFolderPath(Win32Environment.SpecialFolder.Windows));
			invalidInstallLocationPaths.Add(windowsDirectoryPath);
			invalidInstallLocationPaths.Add(windowsDirectoryPath.Trim(Path.DirectorySeparatorChar));

			invalidInstallLocationPaths.Add(Win32Environment.GetFolderPath(Win32Environment.SpecialFolder.ProgramFiles));
			var programsDirectoryX86 = Win32Environment.GetFolderPath(Win32Environment.SpecialFolder.ProgramFilesX86);
			// Skipped when empty, so that an empty string never enters the forbidden set.
			if (!String.IsNullOrEmpty(programsDirectoryX86))
			{
				invalidInstallLocationPaths.Add(programsDirectoryX86);
			}

			_invalidInstallLocationPaths = invalidInstallLocationPaths.AsReadOnly();

			// The default icon bytes are read once and shared by every entry without a logo. The WinUI
			// app reads the icon from beside the program; without it such entries show no logo.
			var defaultIconPath = Path.Combine(AppContext.BaseDirectory, "Resources", "Icons", "InstalledAppsDataGrid_NoIconApp.ico");
			_defaultIcon = File.Exists(defaultIconPath) ? File.ReadAllBytes(defaultIconPath) : null;

			// The first read starts as soon as the object is built, so the list begins loading
			// without any command from the user.
			ReadApps();
		}
		#endregion

		#region Properties
		public ObservableCollection<InstalledApp> Apps
		{
			get => _apps;
		}

		/// <summary>
		/// The view calls this with the current filter text and each row item; see FilterApps.
		/// </summary>
		public Func<string, object, bool> Filter
		{
			get => _filter;
		}
		#endregion

		#region Commands
		/// <summary>
		/// The generated command is enabled through CanCopyUninstallStrings. The copied lines are
		/// ordered by install date, newest first.
		/// </summary>
		[RelayCommand(CanExecute = "CanCopyUninstallStrings")]
		private void CopyUninstallStrings()
		{
			// Entries without an uninstall string add a readable "not found" line, so a
			// multi-selection still yields one line per entry.
			DoCopyUninstallCommands(
				commandSupplier:       (app) => app.UninstallString,
				notFoundMessageSupplier: (app) => $"No uninstall string found for package {app.Name} {app.Version}".TrimEnd()
			);
		}

		private bool CanCopyUninstallStrings()
		{
			return CanCopyUninstallStringsWithSupplier((app) => app.UninstallString);
		}

		[RelayCommand(CanExecute = "CanCopyQuietUninstallStrings")]
		private void CopyQuietUninstallStrings()
		{
			DoCopyUninstallCommands(
				commandSupplier:   (app) => app.QuietUninstallString,
				notFoundMessageSupplier: (app) => $"No quiet uninstall string found for package {app.Name} {app.Version}".TrimEnd()
			);
		}

		private bool CanCopyQuietUninstallStrings()
		{
			return CanCopyUninstallStringsWithSupplier((app) => app.QuietUninstallString);
		}

		/// <summary>
		/// Disabled when nothing is selected or when any selected entry is MSIX. With exactly one
		/// selection the chosen string must also be non-empty; with two or more, any missing string
		/// is covered by the not-found message in DoCopyUninstallCommands.
		/// </summary>
		private bool CanCopyUninstallStringsWithSupplier(Func<InstalledApp, string> commandStringSupplier)
		{
			if (SelectedApps.IsEmpty())
			{
				return false;
			}

			var selectedApps = SelectedApps.OfType<InstalledApp>().ToList();
			return selectedApps.All((app) => app.Type != InstalledApp.InstalledAppType.Msix) &&
				(selectedApps.Count > 1 || commandStringSupplier.Invoke(selectedApps[0]).IsNotEmpty());
		}

		/// <summary>
		/// No not-found supplier is given here, because every Win32 and MSIX entry gets a PSADT
		/// command when it is read.
		/// </summary>
		[RelayCommand(CanExecute = "CanCopyPSADTV4UninstallScripts")]
		private void CopyPSADTV4UninstallScripts()
		{
			DoCopyUninstallCommands(
				commandSupplier: (app) => app.PsadtV4UninstallCommand
			);
		}

		/// <summary>
		/// Unlike the raw uninstall strings, this is allowed for MSIX entries too, since
		/// ReadMsixApps fills both PSADT fields.
		/// </summary>
		private bool CanCopyPSADTV4UninstallScripts()
		{
			return SelectedApps.IsNotEmpty();
		}

		[RelayCommand(CanExecute = "CanCopyPSADTV3UninstallScripts")]
		private void CopyPSADTV3UninstallScripts()
		{
			DoCopyUninstallCommands(
				commandSupplier: (app) => app.PsadtV3UninstallCommand
			);
		}

		private bool CanCopyPSADTV3UninstallScripts()
		{
			return SelectedApps.IsNotEmpty();
		}

		/// <summary>
		/// Writes the logo bytes to the chosen .ico file exactly as they are stored, with no
		/// conversion.
		/// </summary>
		[RelayCommand]
		private async Task ExportLogoAsIcon()
		{
			var saveFileDialog = new Microsoft.Windows.Storage.Pickers.FileSavePicker(App.Window.AppWindow.Id);
			saveFileDialog.FileTypeChoices.Add("ICO Files", new List<string> { ".ico" });

			// ChangeExtension replaces any text after the last dot, so a name such as "Tool 2.5"
			// is suggested as "Tool 2.ico".
			var fileName = Path.ChangeExtension(SelectedApp.Name, ".ico");
			saveFileDialog.SuggestedFileName = fileName;

			// Show the save file dialog
			var result = await saveFileDialog.PickSaveFileAsync();
			// A cancelled picker returns null, and the method then writes nothing.
			if (result == null || result.Path.IsEmpty()) { return; }

			using (System.IO.Stream stream = new MemoryStream(SelectedApp.Logo.Data))
			{
				if (stream != null)
				{
					using (Stream file = File.Create(result.Path))
					{
						stream.CopyTo(file);
					}
				}
			}
		}

		[RelayCommand]
		private async Task ExportLogoAsPng()
		{
			var saveFileDialog = new Microsoft.Windows.Storage.Pickers.FileSavePicker(App.Window.AppWindow.Id);
			saveFileDialog.FileTypeChoices.Add("PNG Files", new List<string> { ".png" });

			var fileName = Path.ChangeExtension(SelectedApp.Name, ".png");
			saveFileDialog.SuggestedFileName = fileName;

			// Show the save file dialog
			var result = await saveFileDialog.PickSaveFileAsync();
			if (result == null || result.Path.IsEmpty()) { return; }

			// Unlike the .ico export, the bytes are converted to PNG through IconExtractor before
			// they are written.
			var pngBytes = IconExtractor.ImageToPng(SelectedApp.Logo.Data);
			File.WriteAllBytes(result.Path, pngBytes);
		}

		/// <summary>
		/// Joins one command per selected entry and puts the text on the clipboard. The
		/// commandSupplier picks the field, and the optional notFoundMessageSupplier stands in for
		/// empty values.
		/// </summary>
		private void DoCopyUninstallCommands(Func<InstalledApp, string> commandSupplier, Func<InstalledApp, string> notFoundMessageSupplier = null)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// A null InstalledOn sorts lowest, so with descending order entries without a date
			// come last.
			foreach (var app in SelectedApps.OfType<InstalledApp>().OrderByDescending((app) => app.InstalledOn))
			{
				// The line break goes in before each entry after the first non-empty output. An
				// entry that yields nothing still adds a break if earlier text exists.
				if (stringBuilder.Length > 0)
				{
					stringBuilder.AppendLine();
				}

				var uninstallString = commandSupplier.Invoke(app);
				if (uninstallString.IsEmpty() && notFoundMessageSupplier != null)
				{
					uninstallString = notFoundMessageSupplier.Invoke(app);
				}

				if (uninstallString.IsNotEmpty())
				{
					// Any NUL characters are removed before the text is appended.
					uninstallString = uninstallString.Replace("\0", String.Empty);
					stringBuilder.Append(uninstallString);
				}
			}

			// The clipboard content is replaced even when the joined text is empty.
			var dataPackage = new Windows.ApplicationModel.DataTransfer.DataPackage();
			dataPackage.SetText(stringBuilder.ToString());
			Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(dataPackage);
		}
		#endregion

		#region Read app commands
		/// <summary>
		/// Queued on _readAppsTask. Each step checks the token, and a cancelled read returns before
		/// _postReadApps changes, so the next baseline stays the last complete read.
		/// </summary>
		[RelayCommand]
		private void ReadApps()
		{
			_readAppsTask.Execute((cancel) =>
			{
				try
				{
					// The baseline is rebuilt from the previous result before anything is cleared,
					// so AddInstalledApp can compare each new entry against it.
					_preReadApps.Clear();
					foreach (var app in _postReadApps.Values)
					{
						_preReadApps[CreateAppId(app)] = app;
					}

					// Waited on, so that the Clear runs on the dispatcher before any add from this
					// read is queued behind it.
					_uiDispatcher
						.EnqueueAsync(new Action(() =>
						{
							_apps.Clear();
							// The counters are reset here; ReadComponentsAndUpgradeCodes then
							// raises the total and the current count key by key.
							ProgressCurrent = -1;
							ProgressTotal = 0;
							IsLoading = true;
						})).Wait();

					// Runs synchronously before the Win32 readers, because ReadInstallLocation and
					// ReadUpgradeCode look up the maps it fills.
					ReadComponentsAndUpgradeCodes(cancel);
					_uiDispatcher.EnqueueAsync(new Action(() => IsLoading = false));

					// Each reader returns the dispatcher tasks of its adds. WaitAll guarantees
					// that every entry is in _apps before the app-library and diff steps, and a
					// faulted add surfaces here as an exception that the catch below logs.
					List<Task> operations = new List<Task>();
					operations.AddRange(ReadWin32Apps(Registry.LocalMachine, InstalledAppRegistrySubKey, RegistryView.Registry64, cancel));
					operations.AddRange(ReadWin32Apps(Registry.LocalMachine, InstalledAppX86RegistrySubKey, RegistryView.Registry32, cancel));
					operations.AddRange(ReadWin32Apps(Registry.CurrentUser, InstalledAppRegistrySubKey, null, cancel));
					operations.AddRange(ReadMsixApps(cancel));

					Task.WaitAll(operations.ToArray());

					if (cancel.IsCancellationRequested)
					{
						return;
					}

					// Iterates _apps on the worker thread once all adds have completed; each call
					// starts its own library lookup and does not wait for it.
					foreach (var app in _apps)
					{
						if (cancel.IsCancellationRequested)
						{
							return;
						}

						ReadAppLibrary(app);
					}

					if (cancel.IsCancellationRequested)
					{
						return;
					}

					// Duplicate ids overwrite each other here, so only the last entry with a given
					// id is kept in the new result.
					_postReadApps.Clear();
					foreach (var app in _apps)
					{
						_postReadApps[CreateAppId(app)] = app;
					}

					// Runs on the dispatcher and is waited on. Baseline entries absent from this
					// read are put back into the list as Removed and are recorded in
					// _postReadApps, so they stay in the next baseline.
					_uiDispatcher
						.EnqueueAsync(new Action(() =>
						{
							foreach (var kvp in _preReadApps)
							{
								if (!_postReadApps.ContainsKey(kvp.Key))
								{
									kvp.Value.State = InstalledApp.InstalledAppState.Removed;
									_apps.Add(kvp.Value);
									_postReadApps[kvp.Key] = kvp.Value;
								}
							}
						})).Wait();
				}
				catch (Exception ex)
				{
					// Rethrown after logging, so the worker also sees the failure.
					Logger.Error($"Failed to read all applications: {ex.Message}", ex);
					throw;
				}
			});
		}

		/// <summary>
		/// Fills _executablesByProductGuid from the component keys under both registry views,
		/// 32-bit first, and then fills _upgradeCodesByProductGuid from HKCR. A path seen in both
		/// views is appended once per view; GetLongestCommonPath applies Distinct to the
		/// directories later.
		/// </summary>
		private void ReadComponentsAndUpgradeCodes(CancellationToken cancel)
		{
			foreach (var registryView in new[] { RegistryView.Registry32, RegistryView.Registry64 })
			{
				if (cancel.IsCancellationRequested)
				{
					return;
				}

				using (var localMachineHive = RegistryKeyHelpers.OpenBaseKeySafe(RegistryHive.LocalMachine, registryView))
				{
					using (var userDataKey = RegistryKeyHelpers.OpenSubKeySafe(localMachineHive, InstallerUserDataSubKey))
					{
						if (userDataKey == null)
						{
							continue;
						}

						var userDataSubKeyNames = RegistryKeyHelpers.GetSubKeyNamesSafe(userDataKey);
						foreach (var userDataSubKeyName in userDataSubKeyNames)
						{
							if (cancel.IsCancellationRequested)
							{
								return;
							}

							// Path.Combine builds the relative registry path, giving
							// "<child>\Components".
							using (var componentsKey = RegistryKeyHelpers.OpenSubKeySafe(userDataKey, Path.Combine(userDataSubKeyName, "Components")))
							{
								if (componentsKey == null)
								{
									continue;
								}

								var componentsSubKeys = RegistryKeyHelpers.GetSubKeyNamesSafe(componentsKey);
								// The total grows by the number of component keys before they are
								// processed. The finally block below raises the current count once
								// per key, including the key on which a cancellation return
								// happens.
								_uiDispatcher
									.EnqueueAsync(new Action(() => ProgressTotal += componentsSubKeys.Length));

								foreach (var componentSubKey in componentsSubKeys)
								{
									try
									{
										if (cancel.IsCancellationRequested) { return; }

										using (var componentKey = RegistryKeyHelpers.OpenSubKeySafe(componentsKey, componentSubKey))
										{
											var valueNames = RegistryKeyHelpers.GetValueNamesSafe(componentKey);
											foreach (var valueName in valueNames)
											{
												if (cancel.IsCancellationRequested) { return; }

												var value = componentKey.GetValue(valueName).ToString();
												// Only values whose data ends in ".exe" are kept;
												// the value name is the packed product GUID used as
												// the map key.
												if (value.IsNotEmpty() && value.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
												{
													if (!_executablesByProductGuid.TryGetValue(valueName, out List<string> executablePaths))
													{
														executablePaths = new List<string>();
														_executablesByProductGuid[valueName] = executablePaths;
													}

													executablePaths.Add(value);
												}
											}
										}
									}
									finally
									{
										_uiDispatcher
											.EnqueueAsync(new Action(() => ProgressCurrent = ProgressCurrent + 1));
									}
								}
							}
						}
					}
				}
			}

			// Each upgrade-code subkey records only its first non-empty value name, as the product
			// for that upgrade code.
			using (var upgradeCodesKey = RegistryKeyHelpers.OpenSubKeySafe(Registry.ClassesRoot, InstallerUpgradeCodesSubKey))
			{
				if (upgradeCodesKey != null)
				{
					var upgradeCodeSubKeys = RegistryKeyHelpers.GetSubKeyNamesSafe(upgradeCodesKey);
					_uiDispatcher
						.EnqueueAsync(new Action(() => ProgressTotal += upgradeCodeSubKeys.Length));

					foreach (var upgradeCodeSubKey in upgradeCodeSubKeys)
					{
						try
						{
							if (cancel.IsCancellationRequested) { return; }

							using (var upgradeCodeKey = RegistryKeyHelpers.OpenSubKeySafe(upgradeCodesKey, upgradeCodeSubKey))
							{
								var valueNames = RegistryKeyHelpers.GetValueNamesSafe(upgradeCodeKey);
								foreach (var valueName in valueNames)
								{
									if (valueName.IsNotEmpty())
									{
										_upgradeCodesByProductGuid[valueName] = upgradeCodeSubKey;
										break;
									}
								}
							}
						}
						finally
						{
							_uiDispatcher
								.EnqueueAsync(new Action(() => ProgressCurrent = ProgressCurrent + 1));
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads one uninstall key and turns every subkey that has a DisplayName into an
		/// InstalledApp, queued through AddInstalledApp. A failure in one subkey is logged and
		/// skipped; on cancel the tasks queued so far are still returned so that the caller can
		/// wait on them.
		/// </summary>
		private List<Task> ReadWin32Apps(RegistryKey root, string subKey, RegistryView? registryView, CancellationToken cancel)
		{
			var dispatcherOperations = new List<Task>();
			using (var uninstallKey = RegistryKeyHelpers.OpenSubKeySafe(root, subKey))
			{
				if (uninstallKey == null)
				{
					return dispatcherOperations;
				}

				foreach (var uninstallSubKey in RegistryKeyHelpers.GetSubKeyNamesSafe(uninstallKey))
				{
					if (cancel.IsCancellationRequested)
					{
						return dispatcherOperations;
					}

					using (var installedAppInfo = RegistryKeyHelpers.OpenSubKeySafe(uninstallKey, uninstallSubKey))
					{
						if (installedAppInfo == null)
						{
							continue;
						}

						try
						{
							var name = installedAppInfo.GetValue("DisplayName")?.ToString();
							// Entries without a DisplayName are left out entirely.
							if (string.IsNullOrEmpty(name))
							{
								continue;
							}
							var version = installedAppInfo.GetValue("DisplayVersion")?.ToString();
							var publisher = installedAppInfo.GetValue("Publisher")?.ToString();

							// Looks the subkey name up as a product code in the installer product
							// keys; the type then drives the install location, the quiet uninstall
							// string and the PSADT command.
							var type = ReadInstalledAppType(uninstallSubKey);

							var estimatedSize = installedAppInfo.GetValue("EstimatedSize")?.ToString();
							var installSource = installedAppInfo.GetValue("InstallSource")?.ToString();
							var systemComponent = installedAppInfo.GetValue("SystemComponent")?.ToString();
							var uninstallString = installedAppInfo.GetValue("UninstallString")?.ToString();
							var quietUninstallString = installedAppInfo.GetValue("QuietUninstallString")?.ToString();
							var modifyPath = installedAppInfo.GetValue("ModifyPath")?.ToString();
							var installLocationFromRegistry = installedAppInfo.GetValue("InstallLocation")?.ToString();

							// FullKey joins the full key name and the subkey, for example
							// "HKEY_LOCAL_MACHINE\...\Uninstall\{GUID}". IsSystemComponent is true
							// only when the value's text is exactly "1". InstallSource has its
							// surrounding quotes trimmed.
							var installedApp = new InstalledApp()
							{
								Name = name,
								Version = version,
								Publisher = publisher,
								Type = type,
								InstalledOn = RegistryHelpers.GetDateModified(installedAppInfo.Handle),
								Key = uninstallSubKey,
								FullKey = Path.Combine(uninstallKey.Name, uninstallSubKey),
								Logo = ReadWin32Icon(installedAppInfo, uninstallSubKey),
								Size = ReadAppSize(estimatedSize),
								InstallSource = installSource?.Trim('"'),
								InstallLocation = ReadInstallLocation(type, installLocationFromRegistry, uninstallSubKey, uninstallString),
								IsSystemComponent = "1".Equals(systemComponent),
								InstalledAs = ReadWin32InstalledAs(root.Name, uninstallSubKey),
								Platform = ReadWin32Platform(root.Name, registryView),
								UninstallString = FormatCommand(uninstallString),
								QuietUninstallString = FormatQuietUninstallString(quietUninstallString, type, uninstallSubKey),
								ChangeInstallString = FormatCommand(modifyPath),
								UpgradeCode = ReadUpgradeCode(uninstallSubKey),
								PsadtV4UninstallCommand = GenerateWin32PSADTUninstallCommand(type, uninstallSubKey, name, version, uninstallString, quietUninstallString, true),
								PsadtV3UninstallCommand = GenerateWin32PSADTUninstallCommand(type, uninstallSubKey, name, version, uninstallString, quietUninstallString, false),
							};

							var dispatcherOperation = AddInstalledApp(installedApp);
							dispatcherOperations.Add(dispatcherOperation);
						}
						catch (Exception ex)
						{
							Logger.Error($"Failed to load Win32 app: {installedAppInfo.Name} | {ex.Message}", ex);
						}
					}
				}
			}

			return dispatcherOperations;
		}
		#endregion

		#region Read MSIX App data
		/// <summary>
		/// Tries the all-users package query first. If it throws, the query falls back to packages
		/// for the current user's SID. Resource packages are kept only to locate logo files.
		/// </summary>
		private List<Task> ReadMsixApps(CancellationToken cancel)
		{
			var dispatcherOperations = new List<Task>();

			IEnumerable<Windows.ApplicationModel.Package> packages;
			IEnumerable<Windows.ApplicationModel.Package> resourcePackages;
			try
			{
				// ToList forces the enumeration inside the try, so a failure during enumeration
				// also leads to the per-user fallback.
				packages = _packageManager.FindPackages().ToList();
				resourcePackages = _packageManager.FindPackagesWithPackageTypes(Windows.Management.Deployment.PackageTypes.Resource).ToList();
			}
			catch
			{
				var sid = UserHelpers.GetCurrentUserSid();
				packages = _packageManager.FindPackagesForUser(sid).ToList();
				resourcePackages = _packageManager.FindPackagesForUserWithPackageTypes(sid, Windows.Management.Deployment.PackageTypes.Resource).ToList();
			}

			foreach (var package in packages)
			{
				try
				{
					if (cancel.IsCancellationRequested)
					{
						return dispatcherOperations;
					}

					var key = package.Id.Name;
					var packageFamilyName = package.Id.FamilyName;
					var packageFullName = package.Id.FullName;

					var packageVersion = package.Id.Version;
					var packageVersionString = $"{packageVersion.Major}.{packageVersion.Minor}.{packageVersion.Build}.{packageVersion.Revision}";

					var packageName = ReadPackageData(package, p => p.DisplayName, p => p.Id.Name);
					// Falls back to the text after "CN=" up to the next comma in the publisher
					// identity, so "CN=Alpha, O=Beta" gives "Alpha". When there is no match the
					// result is an empty string.
					var packagePublisher = ReadPackageData(package, p => p.PublisherDisplayName, p => Regex.Match(p.Id.Publisher, "(?<=CN=)[^,]+")?.Value);
					// The install date is converted to local time, and a read failure leaves it
					// null.
					var packageInstalledOn = ReadPackageData(package, p => (DateTime?)p.InstalledDate.LocalDateTime, p => null);
					var packageInstallLocation = ReadPackageData(package, p => p.InstalledPath, null);
					var packageInstalledAs = ReadMsixInstalledAs(packageFullName);

					// Marked as a system component only when the package signature kind is System.
					var packageIsSystemComponent = package.SignatureKind == Windows.ApplicationModel.PackageSignatureKind.System;

					var icon = ReadMsixIcon(package, resourcePackages);
					var platform = ReadMsixPlatform(package);

					// MSIX packages get one command, which is stored in both the V3 and the V4
					// field below.
					var psadtUninstallCommand = GenerateMsixPSADTUninstallCommand(packageFullName, packageName, packageVersionString);

					var appSignatureState = ReadMsixPackageSignatureState(packageInstallLocation);
					var appSignatureKind = ReadMsixPackageSignatureKind(package);

					var installedApp = new InstalledApp()
					{
						Key = key,
						PackageFamilyName = packageFamilyName,
						PackageFullName = packageFullName,

						Name = packageName,
						Publisher = packagePublisher,
						Version = packageVersionString,

						Logo = icon,

						InstalledOn = packageInstalledOn,
						InstallLocation = packageInstallLocation,
						InstalledAs = packageInstalledAs,

						Platform = platform,
						Type = InstalledApp.InstalledAppType.Msix,

						IsSystemComponent = packageIsSystemComponent,

						PsadtV3UninstallCommand = psadtUninstallCommand,
						PsadtV4UninstallCommand = psadtUninstallCommand,

						SignatureState = appSignatureState,
						SignatureKind = appSignatureKind,
					};

					var dispatcherOperation = AddInstalledApp(installedApp);
					dispatcherOperations.Add(dispatcherOperation);
				}
				catch (Exception ex)
				{
					Logger.Error($"Failed to load MSIX app: {package} | {ex.Message}", ex);
				}
			}

			return dispatcherOperations;
		}

		/// <summary>
		/// Calls readFunc and turns any exception into default(T). If the result is null or an
		/// empty string, defaultFunc is used when one was given. Exceptions thrown by defaultFunc
		/// are not caught here and reach the caller's try.
		/// </summary>
		private T ReadPackageData<T>(Windows.ApplicationModel.Package package, Func<Windows.ApplicationModel.Package, T> readFunc, Func<Windows.ApplicationModel.Package, T> defaultFunc = null)
		{
			T data;
			try
			{
				data = readFunc(package);
			}
			catch (Exception)
			{
				data = default(T);
			}

			if (data == null ||
				((data is string) && ((string)(object)data).IsEmpty()))
			{
				if (defaultFunc != null)
				{
					data = defaultFunc(package);
				}
			}

			return data;
		}

		/// <summary>
		/// Adds run on the dispatcher thread because _apps is bound to the UI. An entry counts as
		/// unchanged only when the baseline has the same id and that entry's state is still
		/// Normal. A new id, or one previously flagged, is marked Added.
		/// </summary>
		private Task AddInstalledApp(InstalledApp installedApp)
		{
			return _uiDispatcher
				.EnqueueAsync(new Action(() =>
				{
					lock (_apps)
					{
						var appId = CreateAppId(installedApp);
						// With an empty baseline, as on the first read, no entry is flagged Added.
						if (_preReadApps.IsNotEmpty())
						{
							if (!_preReadApps.TryGetValue(appId, out InstalledApp app) || 
								app.State != InstalledApp.InstalledAppState.Normal ||
								app == null)
							{
								installedApp.State = InstalledApp.InstalledAppState.Added;
							}
						}

						_apps.Add(installedApp);
					}
				}));
		}

		/// <summary>
		/// MSIX ids use the package full name; Win32 ids are "&lt;subkey&gt;_&lt;version&gt;", such
		/// as "{GUID}_1.2". A Win32 version change therefore shows as one Removed and one Added
		/// row, and equal subkey and version pairs under different hives share an id.
		/// </summary>
		private string CreateAppId(InstalledApp installedApp)
		{
			if (installedApp.Type == InstalledApp.InstalledAppType.Msix)
			{
				return installedApp.PackageFullName ?? "";
			}
			else
			{
				return installedApp.Key + "_" + installedApp.Version;
			}
		}

		/// <summary>
		/// Classes the entry as MSI if the packed product code exists under HKCR, under the system
		/// account or under HKCU, checked in that order. Otherwise it is Exe.
		/// </summary>
		private InstalledApp.InstalledAppType ReadInstalledAppType(string uninstallSubKey)
		{
			var productCode = ToShortInstallerGuid(uninstallSubKey);
			using (var machineProductKey = Registry.ClassesRoot.OpenSubKey(Path.Combine(InstallerProductSubKey, productCode)))
			{
				if (machineProductKey != null)
				{
					return InstalledApp.InstalledAppType.Msi;
				}

				using (var systemProductKey = Registry.Users.OpenSubKey(Path.Combine(HKEYSystemInstallerProductSubKey, productCode)))
				{
					if (systemProductKey != null)
					{
						return InstalledApp.InstalledAppType.Msi;
					}

					using (var currentUserProductKey = Registry.CurrentUser.OpenSubKey(Path.Combine(HKCUInstallerProductSubKey, productCode)))
					{
						if (currentUserProductKey != null)
						{
							return InstalledApp.InstalledAppType.Msi;
						}

						return InstalledApp.InstalledAppType.Exe;
					}
				}
			}
		}

		/// <summary>
		/// Tries DisplayIcon, then the MSI ProductIcon, then the default icon, each step used only
		/// when the one before returned null.
		/// </summary>
		private LogoSource ReadWin32Icon(RegistryKey installedAppInfo, string uninstallSubKey)
		{
			LogoSource logo = ReadDisplayIcon(installedAppInfo);
			if (logo == null)
			{
				logo = ReadProductIcon(uninstallSubKey);
			}
			if (logo == null)
			{
				logo = ReadDefaultIcon();
			}

			return logo;
		}

		private LogoSource ReadDisplayIcon(RegistryKey installedAppInfo)
		{
			var value = installedAppInfo.GetValue("DisplayIcon")?.ToString();
			return FileLogoSource.Create(value);
		}

		private LogoSource ReadProductIcon(string uninstallSubKey)
		{
			// Only braced GUID names qualify: 36 GUID characters plus two braces make 38.
			if (uninstallSubKey.Length != 38 || !Guid.TryParse(uninstallSubKey.Trim('{').Trim('}'), out _))
			{
				return null;
			}

			var productCode = ToShortInstallerGuid(uninstallSubKey);

			// The product key under HKCR is checked first, and HKCU only when HKCR gives no value.
			using (var productClassesKey = Registry.ClassesRoot.OpenSubKey(Path.Combine(InstallerProductSubKey, productCode)))
			{
				var value = productClassesKey?.GetValue("ProductIcon")?.ToString();
				if (value.IsEmpty())
				{
					using (var productCurrentUserKey = Registry.CurrentUser.OpenSubKey(Path.Combine(HKCUInstallerProductSubKey, productCode)))
					{
						value = productCurrentUserKey?.GetValue("ProductIcon")?.ToString();
					}
				}

				return FileLogoSource.Create(value);
			}
		}

		/// <summary>
		/// Resolves the manifest logo to the largest scale variant on disk. The candidate roots are
		/// the package path followed by the paths of resource packages with the same name. For a
		/// logo "&lt;root&gt;\Assets\Logo.png" it probes "&lt;root&gt;\Assets\Logo.scale-400.png",
		/// then 200, 150, 125 and 100, in each root.
		/// </summary>
		private LogoSource ReadMsixIcon(Windows.ApplicationModel.Package package, IEnumerable<Windows.ApplicationModel.Package> resourcePackages)
		{
			var packageLogoPath = ReadPackageData(package, p => p.Logo, null)?.LocalPath;
			if (packageLogoPath.IsEmpty())
			{
				return ReadDefaultIcon();
			}

			// Resource packages are matched to the package by exact, case-sensitive equality of
			// Id.Name.
			var resourcePackagePaths = resourcePackages.Where((p) => p.Id.Name.Equals(package.Id.Name))
				.Select((resourcePackage) => ReadPackageData(resourcePackage, p => p.InstalledPath, null))
				.Where((path) => path.IsNotEmpty());

			var currentPackagePath = ReadPackageData(package, p => p.InstalledPath, null);

			var possiblePackagePaths = new List<string>();
			if (currentPackagePath.IsNotEmpty())
			{
				possiblePackagePaths.Add(currentPackagePath);
			}
			possiblePackagePaths.AddRange(resourcePackagePaths);

			var packagePathSuffix = String.Empty;
			// The first root that prefixes the logo path gives the relative folder. If none does,
			// the suffix stays empty and the probes look directly in each root.
			foreach (var packagePath in possiblePackagePaths)
			{
				if (packageLogoPath.StartsWith(packagePath, StringComparison.OrdinalIgnoreCase))
				{
					packagePathSuffix = Path.GetDirectoryName(packageLogoPath.Substring(packagePath.Length)).Trim('\\');
					break;
				}
			}

			var logoFileName = Path.GetFileNameWithoutExtension(packageLogoPath);
			// "The name of the logo file includes the \"scale-XXX\" identifier, 
			// unless the logo file corresponds with a target size (for example, 
			// a logo PNG with a \"targetsize-XXX\" identifier). "
			if (logoFileName.IndexOf("scale", StringComparison.OrdinalIgnoreCase) != -1)
			{
				// A file name such as "Logo.scale-100" becomes "Logo", so the scale suffixes can
				// be appended again below.
				logoFileName = Regex.Replace(logoFileName, @"\.scale-\d+", String.Empty);
			}

			// Priority starts at 0, so any variant found wins. A later root replaces it only with
			// a strictly larger scale, so ties keep the package's own path, which is listed first.
			int priority = 0;
			string bestScaleFilePath = packageLogoPath;
			foreach (var possibleParentPath in possiblePackagePaths)
			{
				foreach (var targetScale in new int[] { 400, 200, 150, 125, 100 })
				{
					var possibleScalePath = Path.Combine(possibleParentPath, packagePathSuffix, $"{logoFileName}.scale-{targetScale}.png");
					if (File.Exists(possibleScalePath))
					{
						if (targetScale > priority)
						{
							priority = targetScale;
							bestScaleFilePath = possibleScalePath;
						}
					}
				}
			}

			LogoSource logo = null;
			// The fallback is the manifest path itself, which is used only if that file exists;
			// otherwise the default icon is returned.
			if (File.Exists(bestScaleFilePath))
			{
				logo = FileLogoSource.Create(bestScaleFilePath);
			}
			if (logo == null)
			{
				logo = ReadDefaultIcon();
			}

			return logo;
		}

		private LogoSource ReadDefaultIcon()
		{
			return MemoryLogoSource.Create(_defaultIcon);
		}

		/// <summary>
		/// Packs the braced product code, looks up its packed upgrade code and returns it in braced
		/// form. It returns null when the product has no upgrade code.
		/// </summary>
		private string ReadUpgradeCode(string productCode)
		{
			var shortGuid = ToShortInstallerGuid(productCode);
			if (_upgradeCodesByProductGuid.TryGetValue(shortGuid, out string packedUpgradeCode))
			{
				return ToLongInstallerGuid(packedUpgradeCode);
			}

			return null;
		}

		/// <summary>
		/// Packs a braced GUID. The first three groups are reversed whole, and each later byte pair
		/// has its two characters swapped. "{12345678-ABCD-EF01-2345-6789ABCDEF01}" becomes
		/// "87654321DCBA10FE32547698BADCFE10".
		/// </summary>
		private string ToShortInstallerGuid(string productCode)
		{
			return String.Concat(
				ReverseString(productCode.SafeSubstring(1, 8)),
				ReverseString(productCode.SafeSubstring(10, 4)),
				ReverseString(productCode.SafeSubstring(15, 4)),
				ReverseString(productCode.SafeSubstring(20, 2)),
				ReverseString(productCode.SafeSubstring(22, 2)),
				ReverseString(productCode.SafeSubstring(25, 2)),
				ReverseString(productCode.SafeSubstring(27, 2)),
				ReverseString(productCode.SafeSubstring(29, 2)),
				ReverseString(productCode.SafeSubstring(31, 2)),
				ReverseString(productCode.SafeSubstring(33, 2)),
				ReverseString(productCode.SafeSubstring(35, 2))
			);
		}

		/// <summary>
		/// Reverses the packing done by ToShortInstallerGuid, so "87654321DCBA10FE32547698BADCFE10"
		/// becomes "{12345678-ABCD-EF01-2345-6789ABCDEF01}" again.
		/// </summary>
		private string ToLongInstallerGuid(string guid)
		{
			return String.Concat(
				"{",
				ReverseString(guid.SafeSubstring(0, 8)),
				"-",
				ReverseString(guid.SafeSubstring(8, 4)),
				"-",
				ReverseString(guid.SafeSubstring(12, 4)),
				"-",
				ReverseString(guid.SafeSubstring(16, 2)),
				ReverseString(guid.SafeSubstring(18, 2)),
				"-",
				ReverseString(guid.SafeSubstring(20, 2)),
				ReverseString(guid.SafeSubstring(22, 2)),
				ReverseString(guid.SafeSubstring(24, 2)),
				ReverseString(guid.SafeSubstring(26, 2)),
				ReverseString(guid.SafeSubstring(28, 2)),
				ReverseString(guid.SafeSubstring(30, 2)),
				"}"
			);
		}

		private string ReverseString(string s)
		{
			var charArray = s.ToCharArray();
			Array.Reverse(charArray);
			return new string(charArray);
		}

		/// <summary>
		/// Treats the value as kilobytes. It keeps dividing by 1024 while the rounded quotient is
		/// at least 1. "2048" gives "2 MB", "600" rounds up to "1 MB", and "512" stays "512 KB"
		/// because 0.5 rounds to even 0. Text that is empty or not a number is returned unchanged.
		/// </summary>
		private string ReadAppSize(string sizeAsString)
		{
			if (sizeAsString.IsEmpty())
			{
				return sizeAsString;
			}

			string[] formatTypes = { "KB", "MB", "GB" };
			if (!(Decimal.TryParse(sizeAsString, out decimal size)))
			{
				return sizeAsString;
			}

			int i = 0;
			while (Math.Round(size / 1024, 0) >= 1)
			{
				size = size / 1024;
				i++;
			}

			return string.Format("{0:n0} {1}", size, formatTypes[i]);
		}

		/// <summary>
		/// A current-user root gives the user name. Otherwise a per-user MSI registration gives the
		/// user name, a system-account registration gives "System", and any other HKLM entry gives
		/// "All Users". Anything else returns null.
		/// </summary>
		private string ReadWin32InstalledAs(string rootName, string productCode)
		{
			var shortProductCode = ToShortInstallerGuid(productCode);
			if (Registry.CurrentUser.Name.Equals(rootName))
			{
				return Win32Environment.UserName;
			}

			using (var currentUserEntryKey = Registry.CurrentUser.OpenSubKey(Path.Combine(HKCUInstallerProductSubKey, shortProductCode)))
			{
				if (currentUserEntryKey != null)
				{
					return Win32Environment.UserName;
				}

				using (var localSystemEntryKey = Registry.Users.OpenSubKey(Path.Combine(HKEYSystemInstallerProductSubKey, shortProductCode)))
				{
					if (localSystemEntryKey != null)
					{
						return "System";
					}

					if (Registry.LocalMachine.Name.Equals(rootName))
					{
						return "All Users";
					}

					return null;
				}
			}
		}
		
		/// <summary>
		/// Lists the names of the users the package is registered for, joined with "; ". An
		/// access-denied query and unmapped SIDs are skipped. If no name remains, the current user
		/// name is used.
		/// </summary>
		private string ReadMsixInstalledAs(string packageFullName)
		{
			var userNames = new List<string>();
			IEnumerable<Windows.Management.Deployment.PackageUserInformation> packageUsers;
			try
			{
				packageUsers = _packageManager.FindUsers(packageFullName);
			}
			catch (UnauthorizedAccessException)
			{
				packageUsers = Enumerable.Empty<Windows.Management.Deployment.PackageUserInformation>();
			}
			foreach (var user in packageUsers)
			{
				try
				{
					var userName = UserHelpers.GetUserNameBySid(user.UserSecurityId);
					if (userName.IsNotEmpty())
					{
						userNames.Add(userName);
					}
				}
				catch (IdentityNotMappedException)
				{
				}
			}

			if (userNames.IsEmpty())
			{
				userNames.Add(Win32Environment.UserName);
			}

			return String.Join("; ", userNames);
		}

		/// <summary>
		/// Derived from the process architecture, not from the entry itself. An x64 process gives
		/// X86 for the 32-bit view and X64 for the 64-bit one. Arm and X86 processes report their
		/// own architecture. Entries from HKCU, and an Arm64 or x64 process with no view, give
		/// Unknown.
		/// </summary>
		private InstalledApp.InstalledAppPlatform ReadWin32Platform(string rootName, RegistryView? registryView)
		{
			if (Registry.LocalMachine.Name.Equals(rootName))
			{
				if (System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture == System.Runtime.InteropServices.Architecture.Arm)
				{
					return InstalledApp.InstalledAppPlatform.Arm;
				}

				if (System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture == System.Runtime.InteropServices.Architecture.X86)
				{
					return InstalledApp.InstalledAppPlatform.X86;
				}

				if (System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture == System.Runtime.InteropServices.Architecture.Arm64)
				{
					if (registryView == RegistryView.Registry32)
					{
						return InstalledApp.InstalledAppPlatform.Arm;
					}
					else if (registryView == RegistryView.Registry64)
					{
						return InstalledApp.InstalledAppPlatform.Arm64;
					}
				}
				else if (System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture == System.Runtime.InteropServices.Architecture.X64)
				{
					if (registryView == RegistryView.Registry32)
					{
						return InstalledApp.InstalledAppPlatform.X86;
					}
					else if (registryView == RegistryView.Registry64)
					{
						return InstalledApp.InstalledAppPlatform.X64;
					}
				}
			}

			return InstalledApp.InstalledAppPlatform.Unknown;
		}
		
		/// <summary>
		/// A plain one-to-one mapping; architectures without a case give Unknown.
		/// </summary>
		private InstalledApp.InstalledAppPlatform ReadMsixPlatform(Windows.ApplicationModel.Package package)
		{
			var platform = package.Id.Architecture;
			switch (platform)
			{
				case Windows.System.ProcessorArchitecture.Neutral:
					return InstalledApp.InstalledAppPlatform.Neutral;
				case Windows.System.ProcessorArchitecture.Arm:
					return InstalledApp.InstalledAppPlatform.Arm;
				case Windows.System.ProcessorArchitecture.Arm64:
					return InstalledApp.InstalledAppPlatform.Arm64;
				case Windows.System.ProcessorArchitecture.X86:
					return InstalledApp.InstalledAppPlatform.X86;
				case Windows.System.ProcessorArchitecture.X64:
					return InstalledApp.InstalledAppPlatform.X64;
				default:
					return InstalledApp.InstalledAppPlatform.Unknown;
			}
		}

		private string ReadInstallLocation(InstalledApp.InstalledAppType installedAppType, string installLocationFromRegistry, string productCode, string uninstallString)
		{
			if (installLocationFromRegistry.IsNotEmpty())
			{
				return installLocationFromRegistry.Trim('"');
			}

			if (installedAppType == InstalledApp.InstalledAppType.Msi)
			{
				var requiredSize = 512;
				var sb = new StringBuilder(requiredSize);
#pragma warning disable CA1806
				// The return code is not checked here; an empty buffer is taken to mean no answer.
				// The product code is the braced uninstall subkey name.
				MsiGetProductInfo(productCode, "InstallLocation", sb, ref requiredSize);
#pragma warning restore CA1806
				if (sb.Length > 0)
				{
					return sb.ToString();
				}

				var shortProductCode = ToShortInstallerGuid(productCode);
				if (_executablesByProductGuid.TryGetValue(shortProductCode, out List<string> executablePaths))
				{
					return GetLongestCommonPath(executablePaths);
				}
			}
			else if (installedAppType == InstalledApp.InstalledAppType.Exe && uninstallString.IsNotEmpty())
			{
				return SplitCommandLine(uninstallString)
					.Where((arg) => arg.IsNotEmpty())
					.Select((arg) => arg.Trim('"'))
					.Where((arg) => arg.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
					.Select(Path.GetDirectoryName)
					.FirstOrDefault();
			}

			return null;
		}

		/// <summary>
		/// Maps each path to its folder if the file exists, or otherwise keeps the path itself,
		/// then compares the folders segment by segment without case. "C:\Apps\Tool" and
		/// "C:\Apps\Tool\bin" give "C:\Apps\Tool". A result that is one of the forbidden folders
		/// gives null.
		/// </summary>
		private string GetLongestCommonPath(ICollection<string> paths)
		{
			if (paths == null || paths.Count == 0)
			{
				return null;
			}

			if (paths.Count == 1)
			{
				var singlePath = paths.First();
				if (File.Exists(singlePath))
				{
					return Path.GetDirectoryName(singlePath);
				}

				return singlePath;
			}

			var directoryPaths = paths
				.Select((path) => File.Exists(path) ? Path.GetDirectoryName(path) : path)
				.Distinct()
				.ToArray();

			var pathSegments = directoryPaths.Select((p) => p.Split(Path.DirectorySeparatorChar)).ToArray();
			var minSegmentCount = pathSegments.Min((a) => a.Length);
			var commonSegmentCount = 0;

			for (commonSegmentCount = 0; commonSegmentCount < minSegmentCount; commonSegmentCount++)
			{
				var reference = pathSegments[0][commonSegmentCount];

				// A mismatch ends the scan only when the prefix before it is not a forbidden
				// folder; otherwise counting goes on to the next segment.
				if (pathSegments.Any((a) => !String.Equals(a[commonSegmentCount], reference, StringComparison.OrdinalIgnoreCase)))
				{
					var invalidCandidate = String.Join($"{Path.DirectorySeparatorChar}", pathSegments[0].Take(commonSegmentCount));
					if (!_invalidInstallLocationPaths.Contains(invalidCandidate))
					{
						break;
					}
				}
			}

			var candidate = String.Join($"{Path.DirectorySeparatorChar}", pathSegments[0].Take(commonSegmentCount));
			if (_invalidInstallLocationPaths.Contains(candidate))
			{
				return null;
			}

			return candidate;
		}

		/// <summary>
		/// MSI entries without a quiet string get "msiexec.exe /x {GUID} /qn" built from the subkey
		/// name. Every result then goes through FormatCommand.
		/// </summary>
		private string FormatQuietUninstallString(string quietUninstallString, InstalledApp.InstalledAppType installedAppType, string productCode)
		{
			string newCommand;
			if (installedAppType == InstalledApp.InstalledAppType.Msi && quietUninstallString.IsEmpty() && productCode.IsNotEmpty())
			{
				newCommand = $"msiexec.exe /x {productCode} /qn";
			}
			else
			{
				newCommand = quietUninstallString;
			}

			return FormatCommand(newCommand);
		}

		/// <summary>
		/// Separates an msiexec switch from a directly attached braced GUID and lowercases both the
		/// switch and the program name. "MsiExec.exe /I{AB-12}" becomes "msiexec.exe /i {AB-12}".
		/// Other text is left as it is.
		/// </summary>
		private string FormatCommand(string command)
		{
			if (command.IsEmpty())
			{
				return command;
			}

			return Regex.Replace(command, @"msiexec\.exe /([A-Za-z0-9]+)\{([A-F0-9-]+)\}", match =>
			{
				return $"msiexec.exe /{match.Groups[1].Value.ToLower()} {{{match.Groups[2].Value}}}";
			}, RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// Writes a comment line and then the uninstall call: by product code for MSI, or for Exe
		/// by splitting the quiet string, else the normal one, into an executable and arguments.
		/// Types other than MSI and Exe get only the comment line.
		/// </summary>
		private string GenerateWin32PSADTUninstallCommand(
			InstalledApp.InstalledAppType installedAppType,
			string productCode,
			string packageDisplayName,
			string packageVersion,
			string uninstallString,
			string quietUninstallString,
			bool isV4)
		{
			StringBuilder commandBuilder = new StringBuilder();
			commandBuilder.AppendLine(PSADTHelpers.WriteUninstallComment(packageDisplayName, packageVersion));

			if (installedAppType == InstalledApp.InstalledAppType.Msi)
			{
				commandBuilder.Append(PSADTHelpers.WriteMsiUninstallCommand(productCode, isV4));
			}
			else if (installedAppType == InstalledApp.InstalledAppType.Exe)
			{
				string command;
				if (quietUninstallString.IsNotEmpty())
				{
					command = quietUninstallString;
				}
				else if (uninstallString.IsNotEmpty())
				{
					command = uninstallString;
				}
				else
				{
					command = String.Empty;
				}

				var splitCommand = command.Split(' ').ToList();
				var executableFilePath = String.Empty;
				var argumentList = String.Empty;
				if (splitCommand.Count > 0)
				{
					bool isExecutableArgument = false;
					foreach (var commandFragment in splitCommand)
					{
						if (String.IsNullOrWhiteSpace(commandFragment))
						{
							continue;
						}

						if (isExecutableArgument)
						{
							if (argumentList.IsEmpty())
							{
								argumentList += commandFragment;
							}
							else
							{
								argumentList = $"{argumentList} {commandFragment}";
							}
						}
						else
						{
							var actualCommandFragment = commandFragment.Trim('"');
							if (executableFilePath.IsEmpty() && !IsPathRooted(actualCommandFragment) && actualCommandFragment.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
							{
								executableFilePath = actualCommandFragment;
								isExecutableArgument = true;
							}
							else if (executableFilePath.IsEmpty() && !IsPathRooted(actualCommandFragment) && !actualCommandFragment.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
							{
								executableFilePath = $"{actualCommandFragment}.exe";
								isExecutableArgument = true;
							}
							else
							{
								executableFilePath = $"{executableFilePath} {actualCommandFragment}";
								executableFilePath = executableFilePath.TrimStart();
								if (executableFilePath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
								{
									isExecutableArgument = true;
								}
								else if (File.Exists($"{executableFilePath}.exe"))
								{
									executableFilePath = $"{executableFilePath}.exe";
									isExecutableArgument = true;
								}
							}
						}
					}
				}

				commandBuilder.Append(PSADTHelpers.WriteExeUninstallCommand(productCode, executableFilePath, argumentList, isV4));
			}

			return commandBuilder.ToString();
		}

		private bool IsPathRooted(string path)
		{
			// We don't want to cause an exception here.
			try
			{
				return Path.IsPathRooted(path);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// MSIX removal uses the package full name; the same text serves both PSADT versions.
		/// </summary>
		private string GenerateMsixPSADTUninstallCommand(string packageFullName, string packageDisplayName, string packageVersion)
		{
			StringBuilder commandBuilder = new StringBuilder();
			commandBuilder.AppendLine(PSADTHelpers.WriteUninstallComment(packageDisplayName, packageVersion));
			commandBuilder.Append(PSADTHelpers.WriteMsixUninstallCommand(packageFullName));

			return commandBuilder.ToString();
		}

		/// <summary>
		/// Returns an empty list for empty input. An unquoted string that names an existing file is
		/// kept whole, so that a path with spaces and no arguments is not split apart.
		/// </summary>
		private List<string> SplitCommandLine(string commandLine)
		{
			if (commandLine.IsEmpty())
			{
				return new List<string>();
			}

			if (!commandLine.StartsWith("\"") && File.Exists(commandLine))
			{
				return new List<string>() { commandLine };
			}

			return CommandLineToArg.Convert(commandLine);
		}

		/// <summary>
		/// Checks the AppxSignature.p7x file in the install folder. A missing folder or file gives
		/// AppxSignatureNotFound, and a verifier result without a mapping gives null.
		/// </summary>
		private InstalledApp.InstalledAppSignatureState? ReadMsixPackageSignatureState(string installLocation)
		{
			if (installLocation.IsEmpty())
			{
				return InstalledApp.InstalledAppSignatureState.AppxSignatureNotFound;
			}

			var signatureFilePath = Path.Combine(installLocation, "AppxSignature.p7x");
			if (!File.Exists(signatureFilePath))
			{
				return InstalledApp.InstalledAppSignatureState.AppxSignatureNotFound;
			}

			var result = WinTrust.WinTrustVerifier.VerifyEmbeddedSignature(signatureFilePath);

			switch (result)
			{
				case WinTrust.WinVerifyTrustResult.Success:
					return InstalledApp.InstalledAppSignatureState.Success;
				case WinTrust.WinVerifyTrustResult.ProviderUnknown:
					return InstalledApp.InstalledAppSignatureState.ProviderUnknown;
				case WinTrust.WinVerifyTrustResult.ActionUnknown:
					return InstalledApp.InstalledAppSignatureState.ActionUnknown;
				case WinTrust.WinVerifyTrustResult.SubjectFormUnknown:
					return InstalledApp.InstalledAppSignatureState.SubjectFormUnknown;
				case WinTrust.WinVerifyTrustResult.SubjectNotTrusted:
					return InstalledApp.InstalledAppSignatureState.SubjectNotTrusted;
				case WinTrust.WinVerifyTrustResult.FileNotSigned:
					return InstalledApp.InstalledAppSignatureState.FileNotSigned;
				case WinTrust.WinVerifyTrustResult.SubjectExplicitlyDistrusted:
					return InstalledApp.InstalledAppSignatureState.SubjectExplicitlyDistrusted;
				case WinTrust.WinVerifyTrustResult.SignatureOrFileCorrupt:
					return InstalledApp.InstalledAppSignatureState.SignatureOrFileCorrupt;
				case WinTrust.WinVerifyTrustResult.SubjectCertExpired:
					return InstalledApp.InstalledAppSignatureState.SubjectCertExpired;
				case WinTrust.WinVerifyTrustResult.SubjectCertificateRevoked:
					return InstalledApp.InstalledAppSignatureState.SubjectCertificateRevoked;
				case WinTrust.WinVerifyTrustResult.UntrustedRoot:
					return InstalledApp.InstalledAppSignatureState.UntrustedRoot;
				default:
					return null;
			}
		}

		/// <summary>
		/// A direct mapping of the package signature kind, with null for kinds that have no case.
		/// </summary>
		private InstalledApp.InstalledAppSignatureKind? ReadMsixPackageSignatureKind(Windows.ApplicationModel.Package package)
		{
			switch (package.SignatureKind)
			{
				case Windows.ApplicationModel.PackageSignatureKind.None:
					return InstalledApp.InstalledAppSignatureKind.None;
				case Windows.ApplicationModel.PackageSignatureKind.Developer:
					return InstalledApp.InstalledAppSignatureKind.Developer;
				case Windows.ApplicationModel.PackageSignatureKind.Enterprise:
					return InstalledApp.InstalledAppSignatureKind.Enterprise;
				case Windows.ApplicationModel.PackageSignatureKind.Store:
					return InstalledApp.InstalledAppSignatureKind.Store;
				case Windows.ApplicationModel.PackageSignatureKind.System:
					return InstalledApp.InstalledAppSignatureKind.System;
				default:
					return null;
			}
		}
		#endregion

		#region Read app library
		/// <summary>
		/// Gives the entry an empty article list, then waits on the library load task and finds
		/// articles matching the name, sorted by version with the highest first. The list and Match
		/// or NoMatch state are set on the dispatcher. ReadApps does not wait for this.
		/// </summary>
		private void ReadAppLibrary(InstalledApp app)
		{
			app.AppLibrary = new ObservableCollection<InstalledAppLibraryKnowledgeArticle>();
			_appLibrarySearchService.AppLibrary
				.ContinueWith((task) =>
				{
					var matchingLibraries = _appLibrarySearchService.GetMatchingArticles(app.Name).OrderByDescending((library) => library.Version, AlphanumericComparer.Default).ToList();
					_uiDispatcher.EnqueueAsync(new Action(() =>
					{
						if (matchingLibraries.Count > 0)
						{
							foreach (var matchingLibrary in matchingLibraries)
							{
								app.AppLibrary.Add(new InstalledAppLibraryKnowledgeArticle(matchingLibrary));
							}
							app.AppLibraryState = InstalledApp.InstalledAppLibraryState.Match;
						}
						else
						{
							app.AppLibraryState = InstalledApp.InstalledAppLibraryState.NoMatch;
						}
					}));
				});
		}
		#endregion

		/// <summary>
		/// An empty filter passes every item. Otherwise the item must be an InstalledApp; the
		/// filter text is matched without case as a substring of the key, name, version, publisher,
		/// type description, users or platform. It is also matched against "True"/"False" for
		/// system components and against the install date in the current culture's "G" format.
		/// </summary>
		private bool FilterApps(string filterText, object item)
		{
			if (filterText.IsEmpty())
			{
				return true;
			}

			var installedApp = (InstalledApp)item;
			if (installedApp.Key != null && installedApp.Key.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) != -1)
			{
				return true;
			}

			if (installedApp.Name != null && installedApp.Name.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) != -1)
			{
				return true;
			}

			if (installedApp.Version != null && installedApp.Version.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) != -1)
			{
				return true;
			}

			if (installedApp.Publisher != null && installedApp.Publisher.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) != -1)
			{
				return true;
			}

			// The type is nullable, and entries without one skip this check.
			if (installedApp.Type != null)
			{
				var displayName = EnumDescriptionConverter.GetEnumDescription(installedApp.Type.Value);
				if (displayName != null && displayName.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) != -1)
				{
					return true;
				}
			}
			
			if (installedApp.InstalledAs != null && installedApp.InstalledAs.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) != -1)
			{
				return true;
			}

			if ((installedApp.IsSystemComponent.ToString()).IndexOf(filterText, StringComparison.OrdinalIgnoreCase) != -1)
			{
				return true;
			}

			var dateFormat = CultureInfo.CurrentCulture.DateTimeFormat;
			if (installedApp.InstalledOn != null)
			{
				if (installedApp.InstalledOn.Value.ToString("G", dateFormat).IndexOf(filterText, StringComparison.OrdinalIgnoreCase) != -1)
				{
					return true;
				}
			}

			var displayPlatform = EnumDescriptionConverter.GetEnumDescription(installedApp.Platform);
			if (displayPlatform != null && displayPlatform.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) != -1)
			{
				return true;
			}

			return false;
		}

		#region Windows API Methods
		/// <summary>
		/// The len argument passes the buffer size in characters and returns the size that the
		/// value needs.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		static extern int MsiGetProductInfo(
			string product,
			string property,
			[System.Runtime.InteropServices.Out] StringBuilder valueBuf,
			ref int len);
		#endregion
	}
}
