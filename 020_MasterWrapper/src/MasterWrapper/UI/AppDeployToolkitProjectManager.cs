/*
 * Keeps the one open deployment-toolkit project and runs its lifecycle: new, open, save, save as,
 * save as template, upgrade and close. Any ProjectModifiedMessage from the messenger marks the
 * project as changed. New, Open, Close and Upgrade first go through CheckIfSaveNeeded, which can
 * prompt and save before it continues. Saves to a chosen folder are checked against a fixed list
 * of system and user folders, then an overwrite prompt, then an optional emptiness check. DoSave
 * wraps the actual write in the Saving, Saved, SoftSaved and SaveFailed processor chain, and most
 * methods throw ArgumentNullException when no project is open.
 */
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.AppDeployToolkit;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.Tpw;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.UI.Messages;
using MasterWrapper.UI.Navigation;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Path = System.IO.Path;
using IO = System.IO;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace MasterWrapper.UI {
    internal class AppDeployToolkitProjectManager : IAppDeployToolkitProjectManager {
        /// <summary>
        /// Exact entries reject only the folder itself, so a subfolder is still allowed; the others
        /// reject the folder and anything below it. Example: "C:\Windows" becomes the pattern
        /// "C:\\Windows(?![^\\]).*".
        /// </summary>
        private static readonly ImmutableList<Regex> NotAllowedDirectories = [
            CreateRegexForNotAllowedDirectories(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows))!, true),
            CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.Windows), false),
            CreateRegexForNotAllowedDirectories(Get64bitProgramFilesDir(), false),
            CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), false),
            CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), false),
            CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), true),
            CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), true),
            CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), true),
            CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), true),
            CreateRegexForNotAllowedDirectories(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), true)
        ];

        private readonly IDialogManager _dialogManager;
        private readonly MwAppSettings _mwAppSettings;
        private readonly MainWindowNavigationService _mainWindowNavigationService;
        private readonly IMessenger _messenger;
        /// <summary>
        /// Null until New or Open succeeds, and null again after Close; every method that starts
        /// with ThrowIfNull depends on it.
        /// </summary>
        private AppDeployToolkitProject? _project;
        /// <summary>
        /// Set by Receive and Upgrade, and cleared by New, Open, Close and a successful non-soft
        /// save. It decides whether CheckIfSaveNeeded prompts and whether Save writes at all.
        /// </summary>
        private bool _modified;

        public AppDeployToolkitProjectManager(MwAppSettings mwAppSettings, IDialogManager dialogManager, MainWindowNavigationService mainWindowNavigationService) {
            _mwAppSettings = mwAppSettings;
            _dialogManager = dialogManager;
            _mainWindowNavigationService = mainWindowNavigationService;
            // With the weak reference messenger, the registration alone does not keep this manager
            // alive; each ProjectModifiedMessage is routed to Receive.
            _messenger = WeakReferenceMessenger.Default;
            _messenger.Register<AppDeployToolkitProjectManager, ProjectModifiedMessage>(this, (r, m) => r.Receive(m));
        }
        /// <summary>
        /// The project is replaced only if the unsaved-changes check lets the action run. If the
        /// template is invalid, the previous project stays in place and the exception message is
        /// shown.
        /// </summary>
        public async Task New(string template) {
            await CheckIfSaveNeeded(async () => {
                try {
                    _project = AppDeployToolkitProject.New(template);
                    Process(ProjectAction.Open);
                    _modified = false;
                    _mainWindowNavigationService.Navigate(ViewModelLocator.MainMenuPage);
                } catch (InvalidADTProjectException e) {
                    await _dialogManager.ShowDialogAsync("Invalid project", e.Message, "Ok");
                }
            });
        }

        /// <summary>
        /// With no path given, a folder picker supplies one, and a cancelled picker or an empty
        /// result does nothing. An invalid folder keeps the current project and shows the exception
        /// message.
        /// </summary>
        public async Task Open(string? path = null) {
            await CheckIfSaveNeeded(async () => {
                if (path.IsEmpty() && await _dialogManager.PickFolder() is { } folderPickerArgs) {
                    path = folderPickerArgs.Path;
                }
                if (path.IsNotEmpty()) {
                    try {
                        _project = AppDeployToolkitProject.Open(path);
                        _modified = false;
                        Process(ProjectAction.Open);
                        _mainWindowNavigationService.Navigate(ViewModelLocator.MainMenuPage);
                    } catch (InvalidADTProjectException e) {
                        await _dialogManager.ShowDialogAsync("Invalid project", e.Message, "Ok");
                    }
                }
            });
        }

        /// <summary>
        /// A draft has no location yet, so it goes through SaveAs and its picker. A saved project
        /// with no changes returns true without writing, which lets CheckIfSaveNeeded go on to its
        /// next action.
        /// </summary>
        public Task<bool> Save() {
            ArgumentNullException.ThrowIfNull(_project);
            if (_project.IsDraft) {
                return SaveAs();
            }

            if (_modified) {
                return DoSave();
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns false if the picker is cancelled, gives an empty path, or any folder check
        /// rejects the choice. The script path inside the chosen folder is used for both the
        /// overwrite prompt and the emptiness check.
        /// </summary>
        public async Task<bool> SaveAs() {
            ArgumentNullException.ThrowIfNull(_project);

            // The property pattern needs a non-null result with a non-empty Path before the
            // forbidden-folder check runs.
            if (await _dialogManager.PickFolder() is { Path: { Length: > 0 } folderPath } && (await CheckIfDirectoryAllowed(folderPath))) {
                var path = Path.Combine(folderPath, _project.FilesAndFolders.ADTScriptRelativePath);
                if (!await OverwriteProject(path))
                    return false;

                if (!await CheckIfDirectoryValid(path))
                    return false;

                var saveResult = await DoSave(folderPath);
                // The Files prompt appears only after a successful save, with the setting on and
                // the folder present.
                if (saveResult && _mwAppSettings.PromptToOpenFilesDirectory) {
                    var filesDir = Path.Combine(folderPath, "Files");
                    if (Directory.Exists(filesDir)) {
                        const string content = """
                            It is required to place all installers in the "Files" folder. Would you like to open the "Files" folder?
                            """;
                        var result = await _dialogManager.ShowDialogAsync("Files", content, "Yes", "No");
                        if (result == ContentDialogResult.Primary) {
                            using Process process = new();
                            process.StartInfo.FileName = "explorer.exe";
                            process.StartInfo.Arguments = $"\"{filesDir}\"";
                            process.Start();
                        }
                    }
                }

                return saveResult;
            }

            return false;
        }

        /// <summary>
        /// Unlike SaveAs, the caller supplies the location, the emptiness check always runs, and
        /// the save is soft. A soft save leaves _modified unchanged and sends SoftSaved to
        /// processors instead of Saved.
        /// </summary>
        public async Task<bool> SaveAsTemplate(string location) {
            ArgumentNullException.ThrowIfNull(_project);

            if (!await CheckIfDirectoryAllowed(location)) return false;

            var path = Path.Combine(location, _project.FilesAndFolders.ADTScriptRelativePath);
            if (!await OverwriteProject(path))
                return false;

            if (!await CheckIfDirectoryValid(path, true))
                return false;

            return await DoSave(location, new() { SoftSave = true });
        }

        /// <summary>
        /// The project is dropped only if the user saves successfully, declines to save, or had no
        /// changes. Processors receive Close after _project has already been cleared.
        /// </summary>
        public async Task Close() {
            ArgumentNullException.ThrowIfNull(_project);

            await CheckIfSaveNeeded(() => {
                _project = null;
                _modified = false;
                _mainWindowNavigationService.Navigate(ViewModelLocator.StartupPage);
                Process(ProjectAction.Close);
            });
        }

        /// <summary>
        /// Replaces the script text in memory without writing it, then passes ReadScript to the
        /// processors.
        /// </summary>
        public void OpenScript(string script) {
            ArgumentNullException.ThrowIfNull(_project);
            _project.DeployApplicationPs1File.Text = script;
            Process(ProjectAction.ReadScript);
        }

        /// <summary>
        /// Processors see WriteScript before the file is written, and the returned text is read
        /// after Write.
        /// </summary>
        public string SaveScript() {
            ArgumentNullException.ThrowIfNull(_project);
            Process(ProjectAction.WriteScript);
            _project.DeployApplicationPs1File.Write();
            return _project.DeployApplicationPs1File.Text!;
        }

        public AppDeployToolkitProject? GetProject() {
            return _project;
        }

        public bool IsModified() {
            return _modified;
        }

        /// <summary>
        /// With no changes, nextAction runs at once. With changes, Save runs it only if saving
        /// succeeds, No runs it without saving, and Cancel or dismissing the dialog skips it.
        /// Example: for a draft, a cancelled SaveAs picker makes Save return false, so nextAction
        /// never runs.
        /// </summary>
        public async Task CheckIfSaveNeeded(Action nextAction) {
            if (_modified) {
                const string title = "Unsaved changes";
                const string content = "Do you want to save your changes?";
                var result = await _dialogManager.ShowDialogAsync(title, content, "Save", "No", "Cancel");
                if (result == ContentDialogResult.Primary) {
                    if (await Save()) {
                        nextAction.Invoke();
                    }
                } else if (result == ContentDialogResult.Secondary) {
                    nextAction.Invoke();
                }
            } else {
                nextAction.Invoke();
            }
        }

        /// <summary>
        /// Same flow as the public overload, but it awaits the action. New, Open and Upgrade
        /// therefore finish their dialogs and navigation before the returned task completes.
        /// </summary>
        private async Task CheckIfSaveNeeded(Func<Task> nextAction) {
            if (_modified) {
                const string title = "Unsaved changes";
                const string content = "Do you want to save your changes?";
                var result = await _dialogManager.ShowDialogAsync(title, content, "Save", "No", "Cancel");
                if (result == ContentDialogResult.Primary) {
                    if (await Save()) {
                        await nextAction.Invoke();
                    }
                } else if (result == ContentDialogResult.Secondary) {
                    await nextAction.Invoke();
                }
            } else {
                await nextAction.Invoke();
            }
        }

        /// <summary>
        /// The finally block reruns the Open processors, marks the project modified and returns to
        /// the main menu even when Upgrade throws. The exception still reaches the caller after
        /// that.
        /// </summary>
        public async Task Upgrade() {
            ArgumentNullException.ThrowIfNull(_project);

            await CheckIfSaveNeeded(async () => {
                try {
                    _project.Upgrade();
                } finally {
                    Process(ProjectAction.Open);
                    _modified = true;
                    _mainWindowNavigationService.Navigate(ViewModelLocator.MainMenuPage);
                }
            });
        }

        /// <summary>
        /// Escaping makes backslashes and dots match literally, and matching ignores case. The
        /// non-exact lookahead accepts only a backslash or the end of the string after the folder.
        /// So "C:\Windows" matches "C:\Windows\System32" but not "C:\WindowsApps".
        /// </summary>
        private static Regex CreateRegexForNotAllowedDirectories(string folderPath, bool exact) {
            var entry = folderPath;
            entry = Regex.Escape(entry);
            if (exact) {
                entry += "$";
            } else {
                entry += @"(?![^\\]).*";
            }
            return new (entry, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Reading the 64-bit registry view gives the native Program Files folder even to a 32-bit
        /// process; a missing key yields an empty string.
        /// </summary>
        private static string Get64bitProgramFilesDir() {
            using var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            using var subKey = key.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion");
            return subKey?.GetValue("ProgramFilesDir").SafeToString() ?? string.Empty;
        }

        /// <summary>
        /// Processors are resolved from the container on every call, and async processors are
        /// skipped. The rest run in ascending Order for these args until one sets Handled.
        /// </summary>
        private void Process(ProjectAction action) {
            ProjectActionProcessorArgs args = new(action, _project!);
            foreach (var processor in Ioc.Default.GetServices<IProjectActionProcessor>().Where(p => p is not IAsyncProjectActionProcessor).OrderBy(p => p.Order(args))) {
                processor.Process(args);
                if (args.Handled)
                    break;
            }
        }

        /// <summary>
        /// Uses the same ordering and Handled rule as Process, but includes async processors and
        /// awaits them; only DoSave calls it.
        /// </summary>
        private async Task ProcessAsync(ProjectAction action) {
            ProjectActionProcessorArgs args = new(action, _project!);
            var processors = Ioc.Default.GetServices<IProjectActionProcessor>().OrderBy(processor => processor.Order(args));
            foreach (var processor in processors) {
                if (processor is IAsyncProjectActionProcessor asyncProcessor) {
                    await asyncProcessor.ProcessAsync(args);
                } else {
                    processor.Process(args);
                }
                if (args.Handled)
                    break;
            }
        }

        /// <summary>
        /// Saving processors always run first. Only InvalidPowerShellSyntaxException is caught; any
        /// other exception from Save propagates without SaveFailed being sent.
        /// </summary>
        private async Task<bool> DoSave(string? path = null, AppDeployToolkitSaveOptions options = default) {
            await ProcessAsync(ProjectAction.Saving);
            bool success = false;
            try {
                // The write runs on a worker thread so the UI stays responsive, while the retry
                // below runs on the calling thread.
                await Task.Run(() => { _project!.Save(path, options); });
                success = true;
            } catch (InvalidPowerShellSyntaxException e) {
                var result = await _dialogManager.ShowDialogAsync("Script syntax errors", $"Script contains PowerShell syntax errors:\r\n\r\n{e.Message}", "Review", "Save anyway");
                if (result == ContentDialogResult.Primary) {
                    // Review asks the main menu to show the editor and leaves success false, so
                    // SaveFailed is raised.
                    _messenger.Send(new MainMenu.RequestMainMenuNavigationMessage(MainMenu.MainMenuPageItemId.Editor));
                } else if (result == ContentDialogResult.Secondary) {
                    // Save anyway skips syntax validation but keeps the caller's SoftSave choice.
                    _project!.Save(path, new() { SoftSave = options.SoftSave, SkipScriptSyntaxValidation = true });
                    success = true;
                }
            }
            // Only a full save clears _modified, so after a soft save the user is still asked
            // about unsaved changes.
            if (success) {
                if (options.SoftSave) {
                    await ProcessAsync(ProjectAction.SoftSaved);
                } else {
                    _modified = false;
                    await ProcessAsync(ProjectAction.Saved);
                }
            } else {
                await ProcessAsync(ProjectAction.SaveFailed);
            }
            return success;
        }

        /// <summary>
        /// Every modification message marks the project changed before the Modified processors run.
        /// </summary>
        private void Receive(ProjectModifiedMessage message) {
            _modified = true;
            Process(ProjectAction.Modified);
        }

        /// <summary>
        /// Checks the patterns in list order, stops at the first match and shows one error.
        /// Example: "C:\Windows\Temp" matches the Windows entry, and the error names "C:\Windows".
        /// An exact match, such as the profile folder itself, instead asks for a subfolder and
        /// names the chosen path.
        /// </summary>
        private async Task<bool> CheckIfDirectoryAllowed(string directoryPath) {
            foreach (var notAllowed in NotAllowedDirectories) {
                if (notAllowed.Match(directoryPath).Success) {
                    string error;
                    var pattern = notAllowed.ToString();
                    // Only subfolder patterns end in ".*". Stripping the suffix and unescaping gives
                    // the folder, e.g. "C:\\Windows(?![^\\]).*" gives "C:\Windows".
                    if (pattern.EndsWith(".*")) {
                        var dir = Regex.Unescape(pattern[..^@"(?![^\\]).*".Length]);
                        error = $"It is not allowed to save the project under \"{dir}\" or any of its subfolders.";
                    } else {
                        error = $"Please create a subfolder for this project. It is not allowed to save the project directly to \"{directoryPath}\".";
                    }
                    await _dialogManager.ShowErrorAsync("Invalid directory", error);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Asks only when the script file already exists at the target. Any answer other than Yes,
        /// including dismissing the dialog, cancels.
        /// </summary>
        private async Task<bool> OverwriteProject(string filePath) {
            if (IO.File.Exists(filePath)) {
                var overwriteResult = await _dialogManager.ShowDialogAsync("Directory is not empty", "The selected directory contains files and they will be overwritten. Do you want to continue?", "Yes", "No");
                if (overwriteResult != ContentDialogResult.Primary) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Templates are always checked; other saves are checked only when the setting is on. A
        /// folder that already holds the script file counts as an existing project. Otherwise each
        /// entry must be a subfolder whose name equals the Files or SupportFiles relative path, and
        /// a single file fails the check. An empty folder passes, because All returns true when
        /// there are no entries.
        /// </summary>
        private async Task<bool> CheckIfDirectoryValid(string deployAppFile, bool isTemplate = false) {
            if (!isTemplate && !_mwAppSettings.CheckIfSaveDirectoryIsEmpty) {
                return true;
            }

            if (IO.File.Exists(deployAppFile)) {
                return true;
            }

            var dir = Path.GetDirectoryName(deployAppFile)!;
            var emptyOrOnlyAllowedDirs = Directory.EnumerateFileSystemEntries(dir).All(entry => {
                var directoryName = Path.GetFileName(entry);
                if (Directory.Exists(entry)) {
                    return _project!.FilesAndFolders.FilesDirectoryRelativePath.Equals(directoryName) || _project.FilesAndFolders.SupportFilesDirectoryRelativePath.Equals(directoryName);
                }
                return false;
            });
            if (!emptyOrOnlyAllowedDirs) {
                await _dialogManager.ShowErrorAsync("Invalid directory", "Selected directory must either be empty or contain an existing PSADT folder structure.");
            }
            return emptyOrOnlyAllowedDirs;
        }
    }
}
