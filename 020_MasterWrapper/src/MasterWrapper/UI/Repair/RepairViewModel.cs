/*
 * Edits the project's Repair script section as free text, and also adds installer-generated repair
 * commands to it. An installer can reach it in three ways: dropped .msi or .mst files, the file
 * dialog, or an InstallerAddedToInstallationEvent. In each case an IExecuteInstallerCommandBuilder
 * chosen for the file produces a command line that AppendScript adds on a new line.
 * CustomScriptAppliedEvent messages aimed at Repair are appended the same way. Each property
 * change is broadcast as a GlobalPropertyChangedEvent.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GongSolutions.Wpf.DragDrop;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Logging;
using SelraTix.Presentation;
using MasterWrapper.Events;
using MasterWrapper.UI.Events;
using MasterWrapper.UI.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MasterWrapper.UI.Repair
{
    internal class RepairViewModel : AbstractAppDeployToolkitEditableViewModel, IDropTarget
    {
        /// <summary>
        /// Extensions are compared case-insensitively, so "App.MSI" is accepted.
        /// </summary>
        private static readonly ICollection<string> AllowedDropExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".msi",
            ".mst",
        }.AsReadOnly();

        private string _repairScript;

        public RepairViewModel()
        {
            // The two-type Register overload passes the recipient as r, so the handlers call
            // through r instead of capturing this.
            WeakReferenceMessenger.Default.Register<RepairViewModel, InstallerAddedToInstallationEvent>(this, (r, e) => r.OnInstallerAddedToInstallationEvent(e));
            WeakReferenceMessenger.Default.Register<RepairViewModel, CustomScriptAppliedEvent>(this, (r, e) => r.OnPSADTEvent(e));

            LoadInstallerCommand = new RelayCommand(LoadInstaller);

            PropertyChanged += (o, e) =>
            {
                WeakReferenceMessenger.Default.Send(new GlobalPropertyChangedEvent());
            };
        }

        public ICommand LoadInstallerCommand { get; }

        public string RepairScript
        {
            get => _repairScript;
            set => SetProperty(ref _repairScript, value, nameof(RepairScript));
        }

        public void DragEnter(IDropInfo dropInfo)
        {
            // No action required
        }

        public void DragLeave(IDropInfo dropInfo)
        {
            // No action required
        }

        public void DragOver(IDropInfo dropInfo)
        {
            // The drop is refused by default and allowed only when the checks below pass.
            dropInfo.Effects = DragDropEffects.None;

            if (dropInfo.Data is DataObject dataObject && dataObject.GetDataPresent(DataFormats.FileDrop) && IsFileAllowedForDrop((string[])dataObject.GetData((DataFormats.FileDrop))))
            {
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            DataObject dataObject = dropInfo.Data as DataObject;

            if (dataObject != null && dataObject.GetDataPresent(DataFormats.FileDrop) && IsFileAllowedForDrop((string[])dataObject.GetData((DataFormats.FileDrop))))
            {
                var files = (string[])dataObject.GetData((DataFormats.FileDrop));
                // Only the first allowed file is loaded. For ["setup.exe", "App.MSI", "b.mst"],
                // only App.MSI is loaded.
                LoadInstaller(files.First(path => AllowedDropExtensions.Contains(Path.GetExtension(path))));
            }
        }

        protected override void DoOpen(AppDeployToolkit.AppDeployToolkitProject project)
        {
            RepairScript = project.DeployApplicationPs1File.Repair.Script;
        }

        protected override void DoSave(AppDeployToolkit.AppDeployToolkitProject project)
        {
            project.DeployApplicationPs1File.Repair.Script = RepairScript;
        }

        protected override void DoClose()
        {
            RepairScript = null;
        }

        protected override bool EvaluateIfEditable(AppDeployToolkit.AppDeployToolkitProject project)
        {
            return project.DeployApplicationPs1File.Repair.IsMatch;
        }

        private bool IsFileAllowedForDrop(IEnumerable<string> filePaths)
        {
            // Drops are refused while the section is not editable, and a set of files is accepted
            // if at least one of them has an allowed extension.
            return IsEditable && filePaths.Any(path => AllowedDropExtensions.Contains(Path.GetExtension(path)));
        }

        private void LoadInstaller()
        {
            // The dialog also offers .exe and .msp, which drag and drop does not accept.
            string filePath = WindowManager.OpenFileDialog(".exe", "Windows Installer Files (.exe,.msi,.mst,.msp)|*.exe;*.msi;*.mst;*.msp;");
            if (filePath.IsNotEmpty())
            {
                LoadInstaller(filePath);
            }
        }

        /// <summary>
        /// Finds a command builder for the file and gathers the database files only if that builder
        /// needs them. The work runs under a progress dialog that shows the messages the callback
        /// reports.
        /// </summary>
        private void LoadInstaller(string filePath)
        {
            IExecuteInstallerCommandBuilder commandBuilder = Ioc.Default.GetService<ExecuteInstallerCommandBuilderLocator>().FindBuilder(filePath);

            var openDatabaseService = Ioc.Default.GetService<OpenDatabaseService>();

            OpenDatabaseFiles dbFiles = null;

            if (commandBuilder.RequiresDatabase())
            {
                dbFiles = openDatabaseService.CollectDatabaseFiles(filePath.ToSingletonList());
            }

            var worker = new WorkerWithProgressDialog();
            worker.SetMessage("Adding installer...");

            ProgressCallback callback = new ProgressCallback(progress =>
            {
                worker.SetMessage(progress.Message);
                worker.SetProgress(progress.Progress);
            });

            worker.ExecuteAction(() =>
            {
                // With a completed collection the database is opened before the command is built.
                // The finally block closes it even if opening or appending fails, and such
                // failures are only logged.
                if (dbFiles != null && dbFiles.CollectionCompleted)
                {
                    try
                    {
                        callback.SetMessage("Opening database...");
                        openDatabaseService.OpenDatabase(dbFiles, callback);

                        AppendScript(filePath, commandBuilder, callback);
                    }
                    catch (Exception exception)
                    {
                        Logger.Error(exception.Message, exception);
                    }
                    finally
                    {
                        MsiDatabaseManager.CloseDatabase();
                    }
                }
                else if (dbFiles == null)
                {
                    AppendScript(filePath, commandBuilder, callback);
                }
            }, null);
        }

        /// <summary>
        /// Empty commands are ignored. Otherwise the command becomes the whole script, or is added
        /// after a newline if the script already has text.
        /// </summary>
        private void AppendScript(string filePath, IExecuteInstallerCommandBuilder commandBuilder, ProgressCallback callback)
        {
            callback.SetMessage("Adding repair command...");
            string repairCommand = commandBuilder.BuildRepairCommand(filePath);
            if (repairCommand.IsEmpty())
            {
                return;
            }

            if (RepairScript.IsEmpty())
            {
                RepairScript = repairCommand;
            }
            else
            {
                RepairScript += Environment.NewLine + repairCommand;
            }
        }

        private void OnInstallerAddedToInstallationEvent(InstallerAddedToInstallationEvent @event)
        {
            // Installers added elsewhere also get a repair line, but only while this section is
            // editable; the event's own builder and callback are reused.
            if (IsEditable)
            {
                AppendScript(@event.FilePath, @event.CommandBuilder, @event.Callback);
            }
        }

        private void OnPSADTEvent(CustomScriptAppliedEvent @event)
        {
            // Only scripts aimed at Repair are taken, and they are joined to the existing text in
            // the same way as in AppendScript.
            if (IsEditable && @event.Target == CustomScriptTarget.Repair)
            {
                if (RepairScript.IsEmpty())
                {
                    RepairScript = @event.Script;
                }
                else
                {
                    RepairScript += Environment.NewLine + @event.Script;
                }
            }
        }
    }
}
