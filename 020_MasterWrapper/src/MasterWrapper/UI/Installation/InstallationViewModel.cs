/*
 * Edits the install script of a deployment project and appends installer commands to it from a
 * file dialog, from dropped files, or from scripts broadcast by other views. A chosen or dropped
 * file goes through LoadInstaller, which picks a command builder for the path, opens an MSI
 * database when the builder needs one, and runs AppendScriptAndNotify inside a progress-dialog
 * worker. AppendScriptAndNotify grows InstallationScript and publishes
 * InstallerAddedToInstallationEvent with any executables found in the open database. DoOpen and
 * DoSave copy the script from and to the project, and every property change is broadcast as
 * GlobalPropertyChangedEvent.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using GongSolutions.Wpf.DragDrop;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Logging;
using SelraTix.Presentation;
using MasterWrapper.AppDeployToolkit;
using MasterWrapper.Events;
using MasterWrapper.UI.Events;
using MasterWrapper.UI.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace MasterWrapper.UI.Installation
{
    internal class InstallationViewModel : AbstractAppDeployToolkitEditableViewModel, IDropTarget
    {
        /// <summary>
        /// Matching is case-insensitive, so "Setup.MSI" passes; Path.GetExtension returns the
        /// leading dot, which these entries include.
        /// </summary>
        private static readonly ICollection<string> AllowedDropExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".msi", ".mst", ".msp", ".exe" }.AsReadOnly();

        private string _installationScript;
        public InstallationViewModel()
        {
            // The handler gets the recipient as r, so the lambda holds no reference to this
            // instance and the weak registration stays weak.
            WeakReferenceMessenger.Default.Register<InstallationViewModel, CustomScriptAppliedEvent>(this, (r, e) => r.OnPSADTEvent(e));

            // The dialog command can run only while IsEditable is true.
            LoadInstallerCommand = new CommandDelegate(LoadInstaller, () => IsEditable);

            // Each change, including script appends and the reset in DoClose, sends a
            // GlobalPropertyChangedEvent.
            PropertyChanged += (o, e) => WeakReferenceMessenger.Default.Send(new GlobalPropertyChangedEvent());
        }

        public ICommand LoadInstallerCommand { get; }
        public string InstallationScript { get => _installationScript; set => SetProperty(ref _installationScript, value); }

        public void DragEnter(IDropInfo dropInfo)
        {
        }

        public void DragLeave(IDropInfo dropInfo)
        {
        }

        public void DragOver(IDropInfo dropInfo)
        {
            // Effects is reset first so any drag that fails the checks below shows the no-drop
            // cursor.
            dropInfo.Effects = DragDropEffects.None;

            // Accepted when the project is editable and at least one dragged file has an allowed
            // extension, e.g. ["readme.txt", "app.msi"] passes.
            if (dropInfo.Data is DataObject data
                && data.GetDataPresent(DataFormats.FileDrop)
                && IsFileAllowedForDrop((string[])data.GetData(DataFormats.FileDrop)))
            {
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            // Drop repeats the checks itself rather than relying on what DragOver decided.
            if (dropInfo.Data is DataObject data
                && data.GetDataPresent(DataFormats.FileDrop)
                && IsFileAllowedForDrop((string[])data.GetData(DataFormats.FileDrop)))
            {
                var filePaths = (string[])data.GetData(DataFormats.FileDrop);
                // Only the first dropped path with an allowed extension is loaded; the rest are ignored.
                LoadInstaller(filePaths.First(path => AllowedDropExtensions.Contains(Path.GetExtension(path))));
            }
        }

        protected override void DoOpen(AppDeployToolkitProject project)
        {
            InstallationScript = project.DeployApplicationPs1File.Install.Script;
        }

        protected override void DoSave(AppDeployToolkitProject project)
        {
            project.DeployApplicationPs1File.Install.Script = InstallationScript;
        }

        protected override void DoClose()
        {
            InstallationScript = null;
        }

        protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
        {
            // Editability follows the IsMatch flag of the project's install section.
            return project.DeployApplicationPs1File.Install.IsMatch;
        }

        private bool IsFileAllowedForDrop(IEnumerable<string> filePaths)
        {
            // IsEditable is tested first, so files are refused for a non-editable project whatever
            // their extensions.
            return IsEditable && filePaths.Any(path => AllowedDropExtensions.Contains(Path.GetExtension(path)));
        }

        private void LoadInstaller()
        {
            string filePath = WindowManager.OpenFileDialog(".exe", "Windows Installer Files (.exe,.msi,.mst,.msp)|*.exe;*.msi;*.mst;*.msp;");
            // Only a non-empty path continues; otherwise the script is left unchanged.
            if (filePath.IsNotEmpty())
            {
                LoadInstaller(filePath);
            }
        }

        private void LoadInstaller(string filePath)
        {
            // The builder, chosen from the path, yields the command text and says whether an MSI
            // database is needed.
            var commandBuilder = Ioc.Default.GetService<ExecuteInstallerCommandBuilderLocator>().FindBuilder(filePath);

            var openDatabaseService = Ioc.Default.GetService<OpenDatabaseService>();
            OpenDatabaseFiles dbFiles = null;
            if (commandBuilder.RequiresDatabase())
            {
                // Database files are collected before the worker starts; dbFiles stays null when
                // no database is needed.
                dbFiles = openDatabaseService.CollectDatabaseFiles(filePath.ToSingletonList());
            }

            var worker = new WorkerWithProgressDialog();
            worker.SetMessage("Adding installer...");
            var callback = new ProgressCallback(progress =>
            {
                worker.SetMessage(progress.Message);
                worker.SetProgress(progress.Progress);
            });
            worker.ExecuteAction(() =>
            {
                // Three outcomes: with completed collection the database is opened, the command
                // appended, and the database closed in finally even after a failure; with no
                // database needed the command is appended directly; with collection not completed
                // nothing is appended.
                if (dbFiles != null && dbFiles.CollectionCompleted)
                {
                    try
                    {
                        callback.SetMessage("Opening database...");
                        openDatabaseService.OpenDatabase(dbFiles, callback);
                        AppendScriptAndNotify(filePath, commandBuilder, callback);
                        return;
                    }
                    catch (Exception e)
                    {
                        // Exceptions are logged and not rethrown, so the worker ends without an
                        // event.
                        Logger.Error(e.Message, e);
                        return;
                    }
                    finally
                    {
                        MsiDatabaseManager.CloseDatabase();
                    }
                }

                if (dbFiles == null)
                {
                    AppendScriptAndNotify(filePath, commandBuilder, callback);
                }
            }, (CancellationTokenSource)null);
        }

        private void AppendScriptAndNotify(string filePath, IExecuteInstallerCommandBuilder commandBuilder, ProgressCallback callback)
        {
            callback.SetMessage("Adding installation command...");
            string script = commandBuilder.BuildInstallCommand(filePath);
            // An empty command leaves the script as is and sends no event.
            if (script.IsEmpty())
            {
                return;
            }
            // Commands are joined by Environment.NewLine, e.g. "A" then "B" gives "A", newline,
            // "B"; an empty script takes the command alone.
            if (InstallationScript.IsEmpty())
            {
                InstallationScript = script;
            }
            else
            {
                InstallationScript = InstallationScript + Environment.NewLine + script;
            }

            ICollection<string> executables = new List<string>();
            // Executables are searched only while a database is open; otherwise the event carries
            // an empty list.
            if (MsiDatabaseManager.IsDatabaseOpened())
            {
                executables = Ioc.Default.GetService<DatabaseExecutablesSearchService>().Search(MsiDatabaseManager.GetDatabase());
            }
            WeakReferenceMessenger.Default.Send(new InstallerAddedToInstallationEvent(filePath, commandBuilder, executables, callback));
        }

        private void OnPSADTEvent(CustomScriptAppliedEvent @event)
        {
            // Only INSTALLATION-targeted scripts are taken, and only while editable, using the
            // same newline joining as AppendScriptAndNotify.
            if (IsEditable && @event.Target == CustomScriptTarget.INSTALLATION)
            {
                if (InstallationScript.IsEmpty())
                {
                    InstallationScript = @event.Script;
                }
                else
                {
                    InstallationScript = InstallationScript + Environment.NewLine + @event.Script;
                }
            }
        }
    }
}
