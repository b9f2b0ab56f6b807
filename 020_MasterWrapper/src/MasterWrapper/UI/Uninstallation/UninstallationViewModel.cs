/*
 * Edits the project's uninstall script text. Installers arrive through the file-dialog command,
 * drag-and-drop, or InstallerAddedToInstallationEvent. LoadInstaller picks a builder through the
 * locator and, for builders that need a database, opens it inside a progress worker. It then
 * prepends the uninstall command, searches the database's executables and broadcasts
 * InstallerAddedToUninstallationEvent. CustomScriptAppliedEvent scripts are appended at the end.
 * Every property change also broadcasts GlobalPropertyChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using GongSolutions.Wpf.DragDrop;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;
using MasterWrapper.Events;
using MasterWrapper.UI.Events;
using MasterWrapper.UI.Services;

namespace MasterWrapper.UI.Uninstallation
{
    internal class UninstallationViewModel : AbstractAppDeployToolkitEditableViewModel, IDropTarget
    {
        /// <summary>
        /// Drops are limited to these extensions, compared ignoring case, so "App.MSI" qualifies.
        /// </summary>
        private static readonly ICollection<string> AllowedDropExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".msi",
            ".mst",
            ".exe",
        }.AsReadOnly();

        private string _uninstallationScript;

        public UninstallationViewModel()
        {
            // WeakReferenceMessenger holds this recipient weakly, so no explicit unregistration is
            // needed for it to be collected.
            WeakReferenceMessenger.Default.Register<InstallerAddedToInstallationEvent>(this,
                (r, e) => OnInstallerAddedToInstallationEvent(e));

            WeakReferenceMessenger.Default.Register<CustomScriptAppliedEvent>(this, (r, e) => OnPSADTEvent(e));
            // The command can run only while IsEditable is true.
            LoadInstallerCommand = new CommandDelegate(LoadInstaller, () => IsEditable);
            // Every property change, UninstallationScript included, notifies the rest of the
            // application.
            PropertyChanged += (o, e) => WeakReferenceMessenger.Default.Send(new GlobalPropertyChangedEvent());
        }

        public ICommand LoadInstallerCommand { get; }

        public string UninstallationScript
        {
            get => _uninstallationScript;
            set => SetProperty(ref _uninstallationScript, value);
        }

        public void DragEnter(IDropInfo dropInfo)
        {
        }

        public void DragLeave(IDropInfo dropInfo)
        {
        }

        public void DragOver(IDropInfo dropInfo)
        {
            // Starting from None refuses the drop unless the check below passes.
            dropInfo.Effects = DragDropEffects.None;
            if (dropInfo.Data is DataObject dataObject && dataObject.GetDataPresent(DataFormats.FileDrop) &&
                IsFileAllowedForDrop((string[])dataObject.GetData(DataFormats.FileDrop)))
            {
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Repeats the DragOver check, because Drop must not rely on the effect shown earlier.
        /// </summary>
        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Data is DataObject dataObject && dataObject.GetDataPresent(DataFormats.FileDrop) &&
                IsFileAllowedForDrop((string[])dataObject.GetData(DataFormats.FileDrop)))
            {
                var filePaths = (string[])dataObject.GetData(DataFormats.FileDrop);
                // Only the first path with an allowed extension is loaded, even if several files
                // were dropped.
                LoadInstaller(filePaths.First(path => AllowedDropExtensions.Contains(Path.GetExtension(path))));
            }
        }

        protected override void DoOpen(MasterWrapper.AppDeployToolkit.AppDeployToolkitProject project)
        {
            UninstallationScript = project.DeployApplicationPs1File.Uninstall.Script;
        }

        protected override void DoSave(MasterWrapper.AppDeployToolkit.AppDeployToolkitProject project)
        {
            project.DeployApplicationPs1File.Uninstall.Script = UninstallationScript;
        }

        protected override void DoClose()
        {
            UninstallationScript = null;
        }

        /// <summary>
        /// Editing is allowed only when the project's Uninstall section reports IsMatch.
        /// </summary>
        protected override bool EvaluateIfEditable(MasterWrapper.AppDeployToolkit.AppDeployToolkitProject project)
        {
            return project.DeployApplicationPs1File.Uninstall.IsMatch;
        }

        private bool IsFileAllowedForDrop(IEnumerable<string> filePaths)
        {
            // One allowed path is enough. For example, dropping a .txt and an .msi together is
            // accepted.
            return IsEditable && filePaths.Any(path => AllowedDropExtensions.Contains(Path.GetExtension(path)));
        }

        private void LoadInstaller()
        {
            // A cancelled dialog must yield an empty path, so that nothing is loaded.
            var filePath = WindowManager.OpenFileDialog(".exe",
                "Windows Installer Files (.exe,.msi,.mst,.msp)|*.exe;*.msi;*.mst;*.msp;");
            if (filePath.IsNotEmpty())
            {
                LoadInstaller(filePath);
            }
        }

        private void LoadInstaller(string filePath)
        {
            // FindBuilder throws before any database work when no builder, or several, accept the
            // path.
            var commandBuilder = Ioc.Default.GetService<ExecuteInstallerCommandBuilderLocator>().FindBuilder(filePath);
            var openDatabaseService = Ioc.Default.GetService<OpenDatabaseService>();

            OpenDatabaseFiles dbFiles = null;
            // Only builders that need a database collect files; for .exe, dbFiles stays null.
            if (commandBuilder.RequiresDatabase())
            {
                dbFiles = openDatabaseService.CollectDatabaseFiles(filePath.ToSingletonList());
            }

            var worker = new WorkerWithProgressDialog();
            var callback = new ProgressCallback(progress =>
            {
                worker.SetMessage(progress.Message);
                worker.SetProgress(progress.Progress);
            });
            worker.ExecuteAction(() =>
            {
                // There are three outcomes. Completed collection opens the database, appends the
                // command and always closes the database. A null dbFiles appends without a
                // database. Incomplete collection does nothing.
                if (dbFiles != null && dbFiles.CollectionCompleted)
                {
                    try
                    {
                        callback.SetMessage("Opening database...");
                        openDatabaseService.OpenDatabase(dbFiles, callback);
                        AppendScriptAndNotify(filePath, commandBuilder, callback);
                    }
                    finally
                    {
                        MsiDatabaseManager.CloseDatabase();
                    }
                }
                else if (dbFiles == null)
                {
                    AppendScriptAndNotify(filePath, commandBuilder, callback);
                }
            });
        }

        private void AppendScriptAndNotify(string filePath, IExecuteInstallerCommandBuilder commandBuilder,
            ProgressCallback callback)
        {
            AppendScript(filePath, commandBuilder, callback);
            ICollection<string> filteredExecutables = new List<string>();
            // Executables are searched only on the database path; the .exe path sends an empty
            // list.
            if (MsiDatabaseManager.IsDatabaseOpened())
            {
                filteredExecutables = Ioc.Default.GetService<DatabaseExecutablesSearchService>()
                    .Search(MsiDatabaseManager.GetDatabase());
            }

            WeakReferenceMessenger.Default.Send(new InstallerAddedToUninstallationEvent(filePath, commandBuilder,
                filteredExecutables, callback));
        }

        private void AppendScript(string filePath, IExecuteInstallerCommandBuilder commandBuilder,
            ProgressCallback callback)
        {
            callback.SetMessage("Adding uninstallation command...");
            // A null or empty command, such as from the .msp builder, leaves the script unchanged.
            // The event is still sent afterwards.
            var uninstallationCommand = commandBuilder.BuildUninstallCommand(filePath);
            if (uninstallationCommand.IsEmpty())
            {
                return;
            }

            if (UninstallationScript.IsEmpty())
            {
                UninstallationScript = uninstallationCommand;
            }
            else
            {
                // The newest command is prepended. With script "A" and command "B", the result is
                // "B", a newline, then "A".
                UninstallationScript = uninstallationCommand + Environment.NewLine + UninstallationScript;
            }
        }

        /// <summary>
        /// This runs inside the sender's synchronous Send, so for database builders the sender's
        /// database must still be open here.
        /// </summary>
        private void OnInstallerAddedToInstallationEvent(InstallerAddedToInstallationEvent @event)
        {
            if (IsEditable)
            {
                AppendScript(@event.FilePath, @event.CommandBuilder, @event.Callback);
            }
        }

        /// <summary>
        /// Only scripts aimed at Uninstall are taken. Unlike installer commands, they are appended
        /// after the existing text.
        /// </summary>
        private void OnPSADTEvent(CustomScriptAppliedEvent @event)
        {
            if (IsEditable && @event.Target == CustomScriptTarget.Uninstall)
            {
                if (UninstallationScript.IsEmpty())
                {
                    UninstallationScript = @event.Script;
                }
                else
                {
                    UninstallationScript = UninstallationScript + Environment.NewLine + @event.Script;
                }
            }
        }
    }
}
