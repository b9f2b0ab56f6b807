/*
 * Turns user actions in a registry editor into edits of a Windows Installer database's Registry,
 * RemoveRegistry, Component and MsiLockPermissionsEx tables, exposing each action as an ICommand
 * whose CanExecute method reads the selection held by the shared RegistryEditorViewModel. Heavy
 * work runs inside a WorkerWithProgressDialog, usually with application events and tree rebuilds
 * suppressed so a bulk change is announced once; afterwards the view model rebuilds its tree and
 * the worker waits for that build. Deletions go through CascadeActionViewModel, whose callbacks
 * repair or remove components that used a deleted Registry row as their key path. Adding and
 * renaming keys happen in two steps: a command puts a tree node into edit mode, and
 * FinishEditingRegistry or CancelEditingRegistry later commits or discards the edit.
 */
using ICSharpCode.AvalonEdit.Document;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Shared;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Commons.Settings;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Database.Dispatcher;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Services.Registry;
using SelraTix.UI.Permissions;
using SelraTix.UI.RegistryMerge;
using SelraTix.ViewModels;
using SelraTix.Views;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using FlowDirection = System.Windows.FlowDirection;
using Application = System.Windows.Application;

namespace SelraTix.Commands
{
    /// <summary>
    /// Holds no state of its own besides the view model, so every command works on whatever node
    /// (SelectedItem) or grid row (SelectedRegistry) is selected at the moment it runs.
    /// </summary>
    public class RegistryEditorCommands
    {
        /// <summary>
        /// Shared with the view that owns these commands; every Can* predicate and every action
        /// reads its current selection, and tree rebuilds are suppressed and resumed through it.
        /// </summary>
        private RegistryEditorViewModel viewModel;

        /// <summary>
        /// Wires each action to its CanExecute predicate. Actions returning Task use
        /// AsyncCommandDelegate so the UI can await them; ShowRegistryTableCommand has no
        /// predicate, and ImportRegistryWithParamsCommand calls the overload that takes file paths
        /// directly, so it skips the file dialog.
        /// </summary>
        public RegistryEditorCommands(RegistryEditorViewModel viewModel)
        {
            this.viewModel = viewModel;
            ImportRegistryCommand = new AsyncCommandDelegate(ImportRegistry, CanImportRegistry);
            ExportRegistryCommand = new AsyncCommandDelegate(ExportRegistry, CanExportRegistry);
            AddNewRegistryTreeItemCommand = new CommandDelegate(AddNewRegistryTreeItem, CanAddNewRegistryTreeItem);
            DeleteRegistryTreeItemCommand = new AsyncCommandDelegate(DeleteRegistryTreeItem, CanDeleteRegistryTreeItem);
            RenameRegistryCommand = new CommandDelegate(RenameRegistry, CanRenameRegistry);
            FinishEditingRegistryCommand = new AsyncCommandDelegate(FinishEditingRegistry, CanFinishEditingRegistry);
            CancelEditingRegistryCommand = new CommandDelegate(CancelEditingRegistry, CanCancelEditingRegistry);
            RemoveAllSubkeysOnInstallCommand = new CommandDelegate(RemoveAllSubkeysOnInstall, CanRemoveAllSubkeysOnInstall);
            CopyKeyNameCommand = new CommandDelegate(CopyKeyName, CanCopyKeyName);

            AddNewRegistryDataGridItemCommand = new CommandDelegate(AddNewRegistryDataGridItem, CanAddNewRegistryDataGridItem);
            DeleteRegistryDataGridItemCommand = new AsyncCommandDelegate(DeleteRegistryDataGridItem, CanDeleteRegistryDataGridItem);
            RemoveSelectedRegistryOnInstallCommand = new CommandDelegate(RemoveSelectedRegistryOnInstall, CanRemoveSelectedRegistryOnInstall);

            OpenRegistryInTableEditorCommand = new CommandDelegate(OpenRegistryInTableEditor, CanOpenRegistryInTableEditor);
            ShowRegistryTableCommand = new CommandDelegate(ShowRegistryTable);

            TextSearchCommand = new CommandDelegate<string>(TextSearch, CanTextSearch);

            ImportRegistryWithParamsCommand = new AsyncCommandDelegate<ICollection<string>>(ImportRegistry);

            EditPermissionsCommand = new CommandDelegate(EditPermissions, CanEditPermissions);
            RemovePermissionsCommand = new CommandDelegate(RemovePermissions, CanRemovePermissions);
        }

        public ICommand ImportRegistryCommand { get; private set; }

        public ICommand ExportRegistryCommand { get; private set; }

        public ICommand AddNewRegistryTreeItemCommand { get; private set; }

        public ICommand DeleteRegistryTreeItemCommand { get; private set; }

        public ICommand RenameRegistryCommand { get; private set; }

        public ICommand FinishEditingRegistryCommand { get; private set; }

        public ICommand CancelEditingRegistryCommand { get; private set; }

        public ICommand RemoveAllSubkeysOnInstallCommand { get; private set; }

        public ICommand CopyKeyNameCommand { get; private set; }

        public ICommand AddNewRegistryDataGridItemCommand { get; private set; }

        public ICommand DeleteRegistryDataGridItemCommand { get; private set; }

        public ICommand RemoveSelectedRegistryOnInstallCommand { get; private set; }

        public ICommand OpenRegistryInTableEditorCommand { get; private set; }

        public ICommand ShowRegistryTableCommand { get; private set; }

        public ICommand TextSearchCommand { get; private set; }

        public ICommand OpenFlyoutCommand { get; private set; }

        public ICommand CloseFlyoutCommand { get; private set; }

        public ICommand ImportRegistryWithParamsCommand { get; private set; }

        public ICommand EditPermissionsCommand { get; private set; }

        public ICommand RemovePermissionsCommand { get; private set; }

        #region Import Registry

        private async Task ImportRegistry()
        {
            // The last argument allows several .reg files to be picked at once; the chosen paths
            // go straight to the overload that reads and imports them.
            var files = WindowManager.OpenFileDialog(".reg", "Registry Files|*.reg", true);
            await ImportRegistry(files);
            // Registers three standard actions with the custom action service, passing each its
            // fixed number and, for AllocateRegistrySpace, the Windows Installer condition "NOT
            // Installed". The same three calls follow every command here that can add registry
            // rows.
            DependencyManager.Find<CustomActionService>().AddStandartAction("AllocateRegistrySpace", 1550, "NOT Installed");
            DependencyManager.Find<CustomActionService>().AddStandartAction("WriteRegistryValues", 5000, null);
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveRegistryValues", 2600, null);
        }

        /// <summary>
        /// Runs in three stages: read and parse the files in a progress dialog, ask whether to
        /// escape literal square brackets, then import into the database in a second progress
        /// dialog. Nothing past the read happens when no file yields content.
        /// </summary>
        private async Task ImportRegistry(ICollection<string> filePaths)
        {
            // Assigned inside the worker lambda; the awaited ExecuteAction has finished before it
            // is read below.
            IEnumerable<RegImportFile> importFiles = null;
            WorkerWithProgressDialog readFileWorker = new WorkerWithProgressDialog();
            await readFileWorker.ExecuteAction(() =>
                {
                    readFileWorker.SetMessage("Reading *.reg files ...");
                    // No progress callback is passed while reading, so the dialog only shows the
                    // fixed message during parsing.
                    importFiles = DependencyManager
                        .Find<RegistryImportExportService>().ReadRegFiles(filePaths, (ProgressCallback) null);
                });

            if (importFiles.IsNotEmpty())
            {
                // Collects every item, across all files, whose key, name or value holds a literal
                // bracket. Each "[~]" is first replaced by a NUL character so that token does not
                // count as a bracket: a value "a[~]b" becomes "a\0b" and is not picked, while
                // "x[1]" is picked. The condition reads as: return the value's ']' test only when
                // key, name and value have no other bracket, otherwise return true.
                var itemsWithBrackets = importFiles.SelectMany((RegImportFile x) => x.Items).Where((RegImportFileItem x) =>
                    {
                        if (!x.GetImportRegistryKey().Replace("[~]", "\0").Contains("[") && !x.GetImportRegistryKey().Replace("[~]", "\0").Contains("]") && (!x.GetImportRegistryName().Replace("[~]", "\0").Contains("[") && !x.GetImportRegistryName().Replace("[~]", "\0").Contains("]")) && !x.GetImportRegistryValue().Replace("[~]", "\0").Contains("["))
                            return x.GetImportRegistryValue().Replace("[~]", "\0").Contains("]");
                        return true;
                    }).ToList<RegImportFileItem>();
                if (itemsWithBrackets.IsNotEmpty<RegImportFileItem>())
                {
                    var metroDialogSettings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "Yes",
                        NegativeButtonText = "No",
                        FirstAuxiliaryButtonText = "Cancel",
                        ColorScheme = MetroDialogColorScheme.Theme
                    };
                    // Three outcomes: Yes escapes the brackets on the collected items in place, No
                    // imports them unchanged, and Cancel ends the whole import before anything is
                    // written.
                    var result = await WindowManager.ShowMessageAsync(string.Empty, "*.reg file contains registry keys, names and values with square brackets - [ or ]. Do you want to replace them to escaped format - [\\[] or [\\]]", MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, metroDialogSettings);
                    if (result == MessageDialogResult.Affirmative)
                        itemsWithBrackets.ForEach(x => x.EscapeBrackets());
                    else if (result == MessageDialogResult.FirstAuxiliary)
                        return;
                }

                var importFileWorker = new WorkerWithProgressDialog();
                // Forwards each progress report from the import service to the dialog, so the
                // message and bar follow the service's own stages.
                ProgressCallback callback = (ProgressCallback) (c =>
                    {
                        importFileWorker.SetMessage(c.Message);
                        importFileWorker.SetProgress(c.Progress);
                    });
                await importFileWorker.ExecuteAction(() =>
                    {
                        try
                        {
                            // Events are suppressed on all threads so the many per-row changes
                            // made by the import do not each trigger listeners; they are resumed
                            // before the single RegistryImportedEvent is published, otherwise that
                            // event would be suppressed too.
                            DependencyManager.Find<ApplicationEventManager>()
                                .SuppressForAllThreads<ApplicationEvent>();
                            DependencyManager.Find<RegistryImportExportService>()
                                .Import(importFiles, callback);
                            DependencyManager.Find<ApplicationEventManager>()
                                .UnsuppressForAllThreads<ApplicationEvent>();
                            DependencyManager.Find<ApplicationEventManager>()
                                .PublishEvent(new RegistryImportedEvent());
                            // The tree is rebuilt from the updated tables and the worker waits for
                            // the build, so the progress dialog stays open until the tree shows
                            // the imported keys.
                            viewModel.RebuildRegistryTree();
                            viewModel.WaitForBuildToComplete();
                        }
                        finally
                        {
                            // Runs again even after a successful import, so an exception inside
                            // Import cannot leave application events suppressed for the rest of
                            // the session.
                            DependencyManager.Find<ApplicationEventManager>()
                                .UnsuppressForAllThreads<ApplicationEvent>();
                        }
                    });
                // The status bar text carries the local time formatted as hours and minutes, e.g.
                // "14:05".
                DependencyManager.Find<GenericStatusBarViewModel>().UpdateStatusBar(new StatusBarUpdateModel(DateTime.Now.ToString("HH:mm"), "Registries imported"));
                DependencyManager.Find<CustomActionService>().AddStandartAction("AllocateRegistrySpace", 1550, "NOT Installed");
                DependencyManager.Find<CustomActionService>().AddStandartAction("WriteRegistryValues", 5000, null);
                DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveRegistryValues", 2600, null);
            }
        }

        /// <summary>
        /// Importing is available regardless of selection, since imported files carry their own
        /// keys.
        /// </summary>
        private bool CanImportRegistry()
        {
            return true;
        }

        #endregion

        #region Export Registry

        /// <summary>
        /// Writes the selected tree node to a user-chosen .reg file; the export itself runs in a
        /// progress dialog so the UI stays responsive.
        /// </summary>
        private async Task ExportRegistry()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = ".reg";
            dlg.Filter = "Registry Files|*.reg";
            bool? showDialog = dlg.ShowDialog();
            // Proceeds only when the dialog returned true and a file name was chosen; a cancelled
            // dialog returns false and does nothing.
            if (showDialog.GetValueOrDefault() == true
                && showDialog.HasValue && !string.IsNullOrEmpty(dlg.FileName))
            {
                WorkerWithProgressDialog worker = new WorkerWithProgressDialog();
                await worker.ExecuteAction(() =>
                    {
                        IRegistryImportExportService service = DependencyManager.Find<IRegistryImportExportService>();
                        // The save dialog object is captured by the worker lambda, which reads its
                        // FileName after the dialog has closed.
                        service.Export(viewModel.SelectedItem, dlg.FileName);
                    });
                DependencyManager.Find<GenericStatusBarViewModel>().UpdateStatusBar(new StatusBarUpdateModel(DateTime.Now.ToString("HH:mm"), "Registries exported"));
            }
        }

        /// <summary>
        /// Export needs a node to start from, so it is disabled with nothing selected.
        /// </summary>
        private bool CanExportRegistry()
        {
            return viewModel.SelectedItem != null;
        }

        #endregion

        #region Registry Tree

        /// <summary>
        /// Adds only a placeholder node to the tree in edit mode; no database row exists yet. The
        /// node's DisplayValue stays unset, which is how FinishEditingRegistry and
        /// CancelEditingRegistry later recognise it as new rather than renamed.
        /// </summary>
        private void AddNewRegistryTreeItem()
        {
            MsiDatabaseManager.GetDatabase().FindTable("Registry");
            RegistryTreeViewNode registryTreeViewNode = new RegistryTreeViewNode();
            registryTreeViewNode.TempEditedValue = "New Key #1";
            // The parent is expanded and the view refreshed before selecting the child, so the new
            // node is visible and its edit box can take focus.
            viewModel.SelectedItem.IsExpanded = true;
            viewModel.SelectedItem.AddChildNode(registryTreeViewNode);
            viewModel.RefreshView();
            registryTreeViewNode.IsSelected = true;
            registryTreeViewNode.IsEditing = true;
            DependencyManager.Find<CustomActionService>().AddStandartAction("AllocateRegistrySpace", 1550, "NOT Installed");
            DependencyManager.Find<CustomActionService>().AddStandartAction("WriteRegistryValues", 5000, null);
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveRegistryValues", 2600, null);
        }

        /// <summary>
        /// Blocks adding while the selected node is itself being edited, since a new child would
        /// take the selection away from the pending edit.
        /// </summary>
        private bool CanAddNewRegistryTreeItem()
        {
            if (viewModel.SelectedItem != null)
                return !viewModel.SelectedItem.IsEditing;
            return false;
        }

        /// <summary>
        /// Builds a Yes/No dialog on the main window with Yes focused and animations off.
        /// </summary>
        private async Task<MessageDialogResult> ConfirmRegistryDelete(string title, string message)
        {
            MetroDialogSettings settings = new MetroDialogSettings()
            {
                AffirmativeButtonText = "Yes",
                NegativeButtonText = "No",
                DefaultButtonFocus = MessageDialogResult.Affirmative,
                AnimateShow = false,
                AnimateHide = false,
                ColorScheme = MetroDialogColorScheme.Theme
            };

            return await DialogManager.ShowMessageAsync(System.Windows.Application.Current.MainWindow as MetroWindow, title, message, MessageDialogStyle.AffirmativeAndNegative, settings);
        }

        /// <summary>
        /// Deletes every row shown under the selected node and all its descendants through the
        /// cascade service, which also removes dependent rows in other tables.
        /// </summary>
        private async Task DeleteRegistryTreeItem()
        {
            // Filled by CompletedBeforeEvent and read by CompletedAfterEvent, so it relies on the
            // cascade service calling the two callbacks in that order.
            Tuple<List<MsiDataRow>, List<CellModifiedInfo>> compUpdateResult = null;
            CascadeActionCallbacks callbacks = new CascadeActionCallbacks()
                {
                    CompletedBeforeEvent = (worker, result) =>
                        {
                            worker.SetMessage("Updating components...");
                            // Only the primary keys of deleted Registry rows are passed on,
                            // because only a Registry key can be a component's KeyPath here; rows
                            // deleted from other tables are ignored.
                            compUpdateResult =
                                this.UpdateComponentKeyPaths(
                                    Enumerable.ToList<string>(Enumerable.Select<MsiDataRow, string>(
                                        Enumerable.Where<MsiDataRow>(result, row => row.Table.TableName == "Registry"),
                                        r => r["Registry"].ValueAsString())));
                        },
                    CompletedAfterEvent = (worker, result) =>
                        {
                            // Components removed or changed by the key path repair are announced
                            // separately from the rows the cascade itself deleted, so views drop
                            // or refresh them too.
                            DependencyManager.Find<ApplicationEventManager>().PublishEvent(
                                new RowsDeletedEvent(compUpdateResult.Item1));
                            DependencyManager.Find<ApplicationEventManager>().PublishEvent(
                                new BulkCellUpdateEvent(compUpdateResult.Item2));
                            this.viewModel.WaitForBuildToComplete();
                        }
                };
            var rowsToDelete = new List<MsiDataRow>();
            // Walks the whole subtree, so a key with nested subkeys contributes the rows of every
            // level, not only the rows of the selected node.
            viewModel.SelectedItem.WalkTreeDownWithAction(delegate (TreeViewNode<RegistryTreeViewItem> node)
            {
                node.Items.ForEach(delegate (RegistryTreeViewItem x)
                {
                    rowsToDelete.Add(x.UnderliningRow);
                });
            });

            await DependencyManager.Find<CascadeActionViewModel>().DeleteRows(rowsToDelete, callbacks, false);
        }

        /// <summary>
        /// The root nodes cannot be deleted or renamed; only their descendants can.
        /// </summary>
        private bool CanDeleteRegistryTreeItem()
        {
            if (viewModel.SelectedItem != null)
                return !viewModel.SelectedItem.IsRoot;
            return false;
        }

        /// <summary>
        /// Starts a rename by seeding the edit box with the current name; nothing changes until
        /// FinishEditingRegistry runs.
        /// </summary>
        private void RenameRegistry()
        {
            viewModel.SelectedItem.TempEditedValue = viewModel.SelectedItem.DisplayValue;
            viewModel.SelectedItem.IsEditing = true;
        }

        private bool CanRenameRegistry()
        {
            if (viewModel.SelectedItem != null)
                return !viewModel.SelectedItem.IsRoot;
            return false;
        }

        /// <summary>
        /// Decides what an edit means. It is discarded when the text is empty, equals the current
        /// name ignoring case, or names a new node after an existing sibling (ignoring case, e.g.
        /// "Run" beside "run"). Otherwise a node with no DisplayValue is new and gets a row, and
        /// any other node is renamed.
        /// </summary>
        private async Task FinishEditingRegistry()
        {
            if (viewModel.SelectedItem.TempEditedValue.IsEmpty() || viewModel.SelectedItem.TempEditedValue.Equals(viewModel.SelectedItem.DisplayValue, StringComparison.OrdinalIgnoreCase)
                || viewModel.SelectedItem.DisplayValue.IsEmpty() && viewModel.SelectedItem.Parent.Children.FirstOrDefault(x => viewModel.SelectedItem.TempEditedValue.Equals(x.DisplayValue,
                    StringComparison.OrdinalIgnoreCase)) != null)
                CancelEditingRegistry();
            else if (viewModel.SelectedItem.DisplayValue.IsEmpty())
                FinishEditingRegistryWithAdd();
            else
                await FinishEditingRegistryWithRename();
        }

        /// <summary>
        /// Creates the key-only Registry row for a new node and then selects it by its full path,
        /// which is expected to appear once the tree is rebuilt from the new row.
        /// </summary>
        private void FinishEditingRegistryWithAdd()
        {
            string root = viewModel.SelectedItem.RegistryRoot;
            // Assumes the parent's RegistryKey starts with the root name. With root "HKLM", parent
            // key "HKLM\Software" and typed name "Foo", regKey is "HKLM\Software\Foo" and the
            // stored key drops the root and its separator: "Software\Foo".
            string regKey = ((RegistryTreeViewNode)viewModel.SelectedItem.Parent).RegistryKey + "\\" + viewModel.SelectedItem.TempEditedValue;
            string key = regKey.Substring(root.Length + 1);
            this.CreateRegistryRow(root, key, "+");
            this.viewModel.SelectRegistryTreeViewItem(regKey);
        }

        /// <summary>
        /// Renames a key by rewriting the Key column of every row under the node. The node's
        /// display text is updated first so the tree shows the new name while the progress dialog
        /// runs, and the node is captured because the selection may change during the await.
        /// </summary>
        private async Task FinishEditingRegistryWithRename()
        {
            var selectedItemToEdit = viewModel.SelectedItem;
            var oldRegKeyNoRoot = ((RegistryTreeViewNode)selectedItemToEdit.Parent).RegistryKeyNoRoot;
            // Both paths are built from the parent's key without its root, so only the last
            // segment differs between the old and new path.
            var oldPath = oldRegKeyNoRoot + selectedItemToEdit.DisplayValue;
            var newPath = oldRegKeyNoRoot + selectedItemToEdit.TempEditedValue;
            var newKey = selectedItemToEdit.RegistryRoot + "\\" + newPath;
            selectedItemToEdit.DisplayValue = selectedItemToEdit.TempEditedValue;
            selectedItemToEdit.TempEditedValue = null;
            selectedItemToEdit.IsEditing = false;
            WorkerWithProgressDialog worker = new WorkerWithProgressDialog();
            await worker.ExecuteAction(() =>
                {
                    var eventList = new List<CellModifiedInfo>();
                    try
                    {
                        worker.SetMessage("Preparing to update registry keys...");
                        // The Registry table view stays open for the batch of cell writes and is
                        // closed on both the success and failure paths below.
                        MsiDatabaseManager.GetDatabase().FindTable("Registry").OpenView();
                        DependencyManager.Find<ApplicationEventManager>().SuppressForAllThreads<ApplicationEvent>();
                        // Tree rebuilds and events are held back so that hundreds of Key edits do
                        // not each rebuild the tree; one BulkCellUpdateEvent reports them all at
                        // the end.
                        this.viewModel.SuppressTreeRebuild();
                        List<MsiDataRow> rowsToUpdate = new List<MsiDataRow>();
                        selectedItemToEdit.WalkTreeDownWithAction(delegate (TreeViewNode<RegistryTreeViewItem> x)
                        {
                            rowsToUpdate.AddRange(x.Items.Select(delegate (RegistryTreeViewItem y)
                            {
                                return y.UnderliningRow;
                            }));
                        });
                        int counter = 0;
                        int total = rowsToUpdate.Count;
                        foreach (MsiDataRow row in rowsToUpdate)
                        {
                            counter++;
                            worker.SetMessage(string.Format("Updating registry key {0}/{1}", counter, total));
                            // Progress is the fraction of rows done, e.g. the 3rd of 12 rows gives
                            // 0.25.
                            worker.SetProgress((double)counter / (double)total);
                            string subKey = row["Key"].ValueAsString();
                            // Keys with a backslash are under the renamed node at some depth: the
                            // old prefix is cut off and the new one prepended. With oldPath
                            // "Software\Old", newPath "Software\New" and Key "Software\Old\Sub",
                            // the remainder is "Sub" and the result "Software\New\Sub". A key
                            // without a backslash is replaced by the new path entirely.
                            if (subKey.Contains(@"\"))
                            {
                                subKey = subKey.Substring(oldPath.Replace(@"\\", @"\").Length).TrimStart('\\');
                                row["Key"].Value = (newPath.Replace(@"\\", @"\") + @"\" + subKey).TrimEnd('\\').
                                                                                                 TrimStart('\\');
                            }
                            else
                                row["Key"].Value = newPath.TrimStart('\\');
                            // Each rewritten cell is recorded with its table, column, new value
                            // and primary key, so the single bulk event can update every open
                            // view.
                            eventList.Add(new CellModifiedInfo
                                {
                                    TableName = row.Table.TableName,
                                    ColumnName = "Key",
                                    NewValue = row["Key"].Value,
                                    PrimaryKey = row.PrimaryKey
                                });
                        }

                       worker.SetMessage("Updating registry tree...");
                        MsiDatabaseManager.GetDatabase().FindTable("Registry").CloseView();
                       // Rebuilds are resumed before the bulk event is published, so the event can
                       // trigger a rebuild that the worker then waits for.
                       viewModel.UnsuppressTreeRebuild();
                       DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
                       DependencyManager.Find<ApplicationEventManager>().PublishEvent(new BulkCellUpdateEvent(eventList));
                       viewModel.WaitForBuildToComplete();
                    }
                    catch
                    {
                        // Restores the table view, events and tree rebuilds before rethrowing, so
                        // a failed rename does not leave the editor suppressed.
                        MsiDatabaseManager.GetDatabase().FindTable("Registry").CloseView();
                        DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
                        viewModel.UnsuppressTreeRebuild();
                        throw;
                    }
                });
            // Selection is queued on the UI thread because the tree rebuild may still be updating
            // it; the node is found by its new full key.
            PresentationExtensions.RunOnUIThreadAsync(() => { viewModel.SelectRegistryTreeViewItem(newKey); }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Finishing only makes sense while the selected node is in edit mode.
        /// </summary>
        private bool CanFinishEditingRegistry()
        {
            if (viewModel.SelectedItem != null)
                return viewModel.SelectedItem.IsEditing;
            return false;
        }

        /// <summary>
        /// Escape-style behaviour with three cases: a new unsaved node is removed and its parent
        /// selected, a renamed node returns to its old name by dropping the edit text, and with no
        /// edit in progress an open registry flyout is closed instead.
        /// </summary>
        private void CancelEditingRegistry()
        {
            if (viewModel.SelectedItem != null && viewModel.SelectedItem.IsEditing)
            {
                if (viewModel.SelectedItem.DisplayValue.IsEmpty())
                {
                    var itemParent = viewModel.SelectedItem.Parent as RegistryTreeViewNode;
                    itemParent.RemoveChildNode(viewModel.SelectedItem);
                    viewModel.RefreshView();
                    viewModel.SelectRegistryTreeViewItem(itemParent.RegistryKey);
                }
                else
                {
                    // The node reference is kept so its key can be reselected after RefreshView,
                    // which may change the selection.
                    var oldRegKey = viewModel.SelectedItem;
                    viewModel.SelectedItem.IsEditing = false;
                    viewModel.SelectedItem.TempEditedValue = null;
                    viewModel.RefreshView();
                    viewModel.SelectRegistryTreeViewItem(oldRegKey.RegistryKey);
                }
            }
            else if (viewModel.RegistryFlyoutController.IsFlyoutOpened)
                viewModel.RegistryFlyoutController.CloseFlyoutCommand.Execute(null);
        }

        /// <summary>
        /// Mirrors the three cases of CancelEditingRegistry, so the command is enabled exactly when
        /// one of them applies.
        /// </summary>
        private bool CanCancelEditingRegistry()
        {
            if (viewModel.SelectedItem != null && viewModel.SelectedItem.IsEditing)
                return true;
            return this.viewModel.RegistryFlyoutController.IsFlyoutOpened;
        }

        /// <summary>
        /// Replaces everything under the selected node with one key-only row. If the node is shown
        /// as a RemoveRegistry entry, all its rows are deleted and a Registry row named "+" is
        /// created; otherwise they are deleted and a RemoveRegistry row named "-" is created, so
        /// the command toggles the key between being written and removed on install.
        /// </summary>
        private void RemoveAllSubkeysOnInstall()
        {
            var worker = new WorkerWithProgressDialog();
            worker.ExecuteAction(
                  () =>
                      {
                          try
                          {
                              viewModel.SuppressTreeRebuild();
                              worker.SetMessage("Preparing registry tree...");
                              // Read before any row is deleted, because the deletions change what
                              // the node reports once the tree is rebuilt.
                              bool isRegOperationAdd = viewModel.SelectedItem.IsRemoveRegistry;
                              string regKey = viewModel.SelectedItem.RegistryKeyNoRoot;
                              string regRoot = viewModel.SelectedItem.RegistryRoot;
                              // Rows are grouped by table name, since the subtree can hold rows
                              // from both Registry and RemoveRegistry and each table deletes its
                              // own rows.
                              var rowsToDelete = new MultiMap<string, MsiDataRow>();
                              viewModel.SelectedItem.WalkTreeDownWithAction(
                                  node =>
                                  {
                                      node.Items.ForEach(
                                          x =>
                                              rowsToDelete.Put(x.UnderliningRow.Table.TableName, x.UnderliningRow));
                                  });
                              // One counter is shared by all tables, so progress runs from 1 to
                              // the total row count across every table rather than restarting per
                              // table.
                              var action = this.CreateRowDatabaseActionCallbackForWorker(worker, 
                                  "Deleting registry item",
                                        rowsToDelete.SelectMany(x => x.Value).Count());
                              foreach (var tableRows in rowsToDelete)
                              {
                                  MsiDatabaseManager.GetDatabase().FindTable(tableRows.Key).DeleteRows(tableRows.Value,
                                                                                                       action);
                              }
                              if (isRegOperationAdd)
                              {
                                  worker.SetMessage("Creating new registry item...");
                                  this.CreateRegistryRow(regRoot, regKey,"+");
                              }
                              else
                              {
                                  worker.SetMessage("Creating new remove registry item...");
                                  this.CreateRemoveRegistryRow(regRoot, regKey, "-");
                              }
                          }
                          finally
                          {
                              // Runs whether the rows were replaced or an error stopped halfway,
                              // so tree rebuilds are resumed and the tree reflects whatever the
                              // tables now hold.
                              worker.SetMessage("Updating registry tree...");
                              viewModel.UnsuppressTreeRebuild();
                              viewModel.RebuildRegistryTree();
                              viewModel.RefreshView();
                          }
                      });
        }

        private bool CanRemoveAllSubkeysOnInstall()
        {
            if (viewModel.SelectedItem != null)
                return !viewModel.SelectedItem.IsRoot;
            return false;
        }

        /// <summary>
        /// Toggles a single grid row between the Registry and RemoveRegistry tables: the row is
        /// deleted and a row with the same root, key and name is created in the other table. A "-"
        /// name moving to Registry becomes "+", and a "+" name moving to RemoveRegistry becomes
        /// "-", since these markers mean different things in the two tables.
        /// </summary>
        private void RemoveSelectedRegistryOnInstall()
        {
            var worker = new WorkerWithProgressDialog();
            worker.ExecuteAction(
                  () =>
                  {
                      try
                      {
                          viewModel.SuppressTreeRebuild();
                          worker.SetMessage("Preparing registry tree...");
                          bool isRegOperationAdd = viewModel.SelectedRegistry.IsRemoveRegistry;
                          string regKey = viewModel.SelectedItem.RegistryKeyNoRoot;
                          string regRoot = viewModel.SelectedItem.RegistryRoot;
                          string regName = viewModel.SelectedRegistry.Name;
                          // The row is removed from its own table directly, without the cascade
                          // service, and no progress callback is passed.
                          viewModel.SelectedRegistry.UnderliningRow.Table.DeleteRow(viewModel.SelectedRegistry.UnderliningRow, null);
                          if (isRegOperationAdd)
                          {
                              worker.SetMessage("Creating new registry item...");
                              this.CreateRegistryRow(regRoot, regKey, regName.Equals("-") ? "+" : regName);
                          }
                          else
                          {
                              worker.SetMessage("Creating new remove registry item...");
                              this.CreateRemoveRegistryRow(regRoot, regKey, regName.Equals("+") ? "-" : regName);
                          }
                      }
                      finally
                      {
                          worker.SetMessage("Updating registry tree...");
                          viewModel.UnsuppressTreeRebuild();
                          viewModel.RebuildRegistryTree();
                          viewModel.RefreshView();
                      }
                  });
        }

        /// <summary>
        /// Adds a Registry row for the given root and key, with its component name derived from the
        /// root plus "_C", then makes sure that component exists so the row's Component_ reference
        /// resolves.
        /// </summary>
        private void CreateRegistryRow(string root, string key, string name)
        {
            MsiDataTable msiDataTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Registry");
            string componentName = MsiDatabaseConstants.RegComponentNames[root] + "_C";
            MsiDataRow row = msiDataTable.CreateRow();
            // A seed primary key; AddRow is told to generate the Registry column from it in
            // BinaryBits mode so the new row does not collide with existing keys.
            row["Registry"].Value = "Reg_1";
            // The tree's root name is mapped to the numeric root value stored in the Root column
            // of the installer tables.
            row["Root"].Value = MsiDatabaseConstants.RegRootToMsiRegRoot[root];
            row["Key"].Value = key;
            row["Name"].Value = name;
            row["Component_"].Value = componentName;
            msiDataTable.AddRow(row, new AddRowSettings
            {
                PkColumnToAppend = "Registry",
                KeyGenerationMode = KeyGenerationMode.BinaryBits
            });
            MsiDatabaseUtils.InsertNewComponentIfNotExists(componentName);
        }

        /// <summary>
        /// Same as CreateRegistryRow but for the RemoveRegistry table, with its own component name
        /// prefix and Increment key generation from the seed "RemoveRegistry_1".
        /// </summary>
        private void CreateRemoveRegistryRow(string root, string key, string name)
        {
            MsiDataTable msiDataTable = MsiDatabaseUtils.FindOrInitPredefinedTable("RemoveRegistry");
            string componentName = "RemoveRegistry" + MsiDatabaseConstants.RegComponentNames[root] + "_C";
            MsiDataRow row = msiDataTable.CreateRow();
            row["RemoveRegistry"].Value = "RemoveRegistry_1";
            row["Root"].Value = MsiDatabaseConstants.RegRootToMsiRegRoot[root];
            row["Key"].Value = key;
            row["Name"].Value = name;
            row["Component_"].Value = componentName;
            msiDataTable.AddRow(row, new AddRowSettings
            {
                PkColumnToAppend = "RemoveRegistry",
                KeyGenerationMode = KeyGenerationMode.Increment
            });
            MsiDatabaseUtils.InsertNewComponentIfNotExists(componentName);
        }

            /// <summary>
            /// Enabled only for a selected grid row that is neither a "+" key marker nor has an
            /// empty name, and whose node is not a root.
            /// </summary>
            private bool CanRemoveSelectedRegistryOnInstall()
        {
            if (viewModel.SelectedRegistry != null && !viewModel.SelectedItem.IsRoot && !viewModel.SelectedRegistry.Name.Equals("+") && !viewModel.SelectedRegistry.Name.Equals(string.Empty))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Copies the selected node's full key including its root; a null key clears the clipboard
        /// instead of leaving old text there.
        /// </summary>
        private void CopyKeyName()
        {
            string registryKey = viewModel.SelectedItem.RegistryKey;
            if (registryKey != null)
                Clipboard.SetText(registryKey.ToString());
            else
                Clipboard.Clear();
        }

        private bool CanCopyKeyName()
        {
            return viewModel.SelectedItem != null;
        }

        #endregion

        #region Registry DataGrid

        /// <summary>
        /// Opens the add-value window for the selected node; the row itself is created by that
        /// window's view model.
        /// </summary>
        private void AddNewRegistryDataGridItem()
        {
            AddRegistryRowViewModel registryRowViewModel = new AddRegistryRowViewModel(viewModel.SelectedItem);
            WindowManager.CreateWindow<AddRegistryRowWindow>(registryRowViewModel, true);
            registryRowViewModel.ShowWindow();
            DependencyManager.Find<CustomActionService>().AddStandartAction("AllocateRegistrySpace", 1550, "NOT Installed");
            DependencyManager.Find<CustomActionService>().AddStandartAction("WriteRegistryValues", 5000, null);
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveRegistryValues", 2600, null);
        }

        /// <summary>
        /// Blocked while the selected node is being renamed or created, since the new value needs
        /// the node's final key.
        /// </summary>
        private bool CanAddNewRegistryDataGridItem()
        {
            if (viewModel.SelectedItem != null)
                return !viewModel.SelectedItem.IsEditing;
            return false;
        }

        /// <summary>
        /// Deletes all rows selected in the grid through the cascade service, with the same key
        /// path repair as deleting a tree node.
        /// </summary>
        private async Task DeleteRegistryDataGridItem()
        {
            Tuple<List<MsiDataRow>, List<CellModifiedInfo>> compUpdateResult = null;
            CascadeActionCallbacks cacascadeDeleteCallbacks = new CascadeActionCallbacks()
                {
                    CompletedBeforeEvent = (worker, result) =>
                        {
                            worker.SetMessage("Updating components...");
                            compUpdateResult =
                                this.UpdateComponentKeyPaths(
                                    Enumerable.ToList<string>(Enumerable.Select<MsiDataRow, string>(
                                        Enumerable.Where<MsiDataRow>(result, row => row.Table.TableName == "Registry"),
                                        r => r["Registry"].ValueAsString())));
                        },
                    CompletedAfterEvent = (worker, result) =>
                        {
                            DependencyManager.Find<ApplicationEventManager>()
                                .PublishEvent(
                                    new RowsDeletedEvent(compUpdateResult.Item1));
                            DependencyManager.Find<ApplicationEventManager>()
                                .PublishEvent(
                                    new BulkCellUpdateEvent(compUpdateResult.Item2));
                            this.viewModel.WaitForBuildToComplete();
                        }
                };
            // Unlike the tree delete, no third argument is passed here, so the cascade service
            // uses its default for it.
            await DependencyManager.Find<CascadeActionViewModel>().DeleteRows((viewModel.SelectedRegistries.Select(x => x.UnderliningRow).ToList<MsiDataRow>()), cacascadeDeleteCallbacks);
        }

        private bool CanDeleteRegistryDataGridItem()
        {
            return viewModel.SelectedRegistry != null;
        }

        #endregion

        #region Table Editor

        /// <summary>
        /// Switches the main window to the table editor, selects the row's table and the row by
        /// primary key, then closes the registry flyout so the editor is visible.
        /// </summary>
        private void OpenRegistryInTableEditor()
        {
            DependencyManager.Find<MainApplicationViewModel>().ShowEditorCommand.Execute(null);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(viewModel.SelectedRegistry.UnderliningRow.Table.TableName);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(viewModel.SelectedRegistry.UnderliningRow.PrimaryKey);
            DependencyManager.Find<RegistryFlyoutController>().CloseFlyout();
        }

        private bool CanOpenRegistryInTableEditor()
        {
            return viewModel.SelectedRegistry != null;
        }

        /// <summary>
        /// Returns a callback that counts its own calls, so each call reports the next step: with
        /// totalRows 4, successive calls show "1/4" through "4/4" and progress 0.25, 0.5, 0.75 and
        /// 1.
        /// </summary>
        private Action CreateRowDatabaseActionCallbackForWorker(WorkerWithProgressDialog worker, string message, int totalRows)
        {
            int counter = 0;
            return (() =>
                {
                    counter++;
                    worker.SetMessage(string.Format(message + " {0}/{1}", counter, totalRows));
                    worker.SetProgress((double)counter / (double)totalRows);
                });
        }

        #endregion

        /// <summary>
        /// Does nothing when the database has no Registry table yet, rather than opening an empty
        /// editor.
        /// </summary>
        private void ShowRegistryTable()
        {
            MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable("Registry");
            if (table != null)
            {
                DependencyManager.Find<MainApplicationViewModel>().ShowEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table.TableName);
            }
        }

        /// <summary>
        /// Searches all roots starting from the current node and selects the match; when nothing is
        /// found the selection stays where it was.
        /// </summary>
        private void TextSearch(string textToSearch)
        {
            var node = DependencyManager.Find<TextSearchService>().TextSearchRegistryTree(viewModel.GetRoots(), viewModel.SelectedItem, textToSearch);
            if (node != null)
                viewModel.SelectedItem = node;
        }

        /// <summary>
        /// Needs non-empty text and a selected node that is not being edited, since the search
        /// starts from that node and moves the selection.
        /// </summary>
        private bool CanTextSearch(string textToSearch)
        {
            return textToSearch.IsNotEmpty() && viewModel.SelectedItem != null && !viewModel.SelectedItem.IsEditing;
        }

        /// <summary>
        /// Given the primary keys of deleted Registry rows, finds components whose KeyPath is one
        /// of them and either deletes the component or points its KeyPath elsewhere. Returns the
        /// deleted rows and the edited cells so the caller can publish events for both.
        /// </summary>
        private Tuple<List<MsiDataRow>, List<CellModifiedInfo>> UpdateComponentKeyPaths(IEnumerable<string> possibleKeyPaths)
        {
            MsiDataTable compTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
            MsiDataTable registryTable = MsiDatabaseManager.GetDatabase().FindTable("Registry");
            MsiDataTable fileTable = MsiDatabaseManager.GetDatabase().FindTable("File");

            List<MsiDataRow> deletedRows = new List<MsiDataRow>();
            List<CellModifiedInfo> updatedCells = new List<CellModifiedInfo>();

            if (compTable != null)
            {
                foreach (string keyPath in possibleKeyPaths)
                {
                    // A key could be the KeyPath of several components, so each matching component
                    // is handled in turn.
                    compTable.FindRows().Where("KeyPath", keyPath).GetResultList().ForEach(comp =>
                        {
                            IEnumerable<MsiDataRow> resultRows = DependencyManager.Find<CascadeActionViewModel>().SelectRowsToDelete(comp, false);
                            // A component whose cascade would remove at most two rows, all from
                            // Component and FeatureComponents, has nothing left but itself and its
                            // feature link, e.g. one Component row plus one FeatureComponents row;
                            // it is deleted. Any other row it owns keeps it alive.
                            if (resultRows.Count() <= 2
                                && resultRows.Select(row => row.Table.TableName).All(tn => tn == "Component" || tn == "FeatureComponents"))
                            {
                                resultRows
                                    .GroupBy(row => row.Table)
                                    .ToList().ForEach(group =>
                                        {
                                            group.Key.DeleteRows(group.ToList());
                                        });
                                deletedRows.AddRange(resultRows);
                                return;
                            }
                            else
                            {
                                // First choice for the new key path is another Registry row of the
                                // same component; in that case the Attributes column is left
                                // unchanged.
                                MsiDataRow regRow = registryTable.FindRows().Where("Component_", comp["Component"].ValueAsString()).GetSingleResult();
                                if (regRow != null)
                                {
                                    comp["KeyPath"].Value = regRow["Registry"].Value;
                                    CellModifiedInfo keyPathEdit = new CellModifiedInfo()
                                        {
                                            ColumnName = "KeyPath",
                                            NewValue = regRow["Registry"].Value,
                                            PrimaryKey = comp.PrimaryKey,
                                            TableName = comp.Table.TableName
                                        };
                                    updatedCells.Add(keyPathEdit);
                                    return;
                                }

                                // Without a Registry row, a File row of the component becomes the
                                // key path; with neither, KeyPath is cleared to null. The File
                                // table may be absent, which also yields null.
                                var fileRow = fileTable?.FindRows().Where("Component_", comp["Component"].ValueAsString()).GetSingleResult();
                                string newKeyPath = null;
                                if (fileRow != null)
                                {
                                    newKeyPath = fileRow["File"].ValueAsString();
                                }
                                comp["KeyPath"].Value = newKeyPath;
                                CellModifiedInfo keyPathAttrEdit = new CellModifiedInfo()
                                    {
                                        ColumnName = "KeyPath",
                                        NewValue = newKeyPath,
                                        PrimaryKey = comp.PrimaryKey,
                                        TableName = comp.Table.TableName
                                    };
                                var compAttr = comp["Attributes"].Value.ToNullableInt();
                                var oldAttr = comp["Attributes"].Value.ToNullableInt();
                                // Looks up whether the old Attributes value has a non-zero member
                                // of the key path attribute group; if it does, the registry key
                                // path value is subtracted so the flag no longer claims a registry
                                // key path.
                                var attrValue = DependencyManager.Find<CellValueLookupConfig>().FindSingleAttributeForGroupAndValue("ComponentKeyPathGroup", oldAttr, "Component", "Attributes");
                                if (attrValue != null && attrValue.Value != 0)
                                {
                                    compAttr = comp["Attributes"].Value.ToNullableInt() - CellValueLookupConfig.ComponentRegistryKeyPathValue;
                                }
                                comp["Attributes"].Value = compAttr;
                                CellModifiedInfo compAttrEdit = new CellModifiedInfo()
                                {
                                    ColumnName = "Attributes",
                                    NewValue = compAttr,
                                    PrimaryKey = comp.PrimaryKey,
                                    TableName = comp.Table.TableName
                                };
                                updatedCells.Add(keyPathAttrEdit);
                                updatedCells.Add(compAttrEdit);
                            }
                        });
                }
            }

            return Tuple.Create(deletedRows, updatedCells);
        }


        /// <summary>
        /// Opens the permission editor for the selected key only with a Pro license; otherwise it
        /// shows the window that asks for one.
        /// </summary>
        private async void EditPermissions()
        {
            if (ProLicenseFeatureController.IsProLicense)
            {
                // The editor receives the numeric installer root, the key without root, and the
                // full key of each value row under the node.
                string selectedNodeRegistryRoot = MsiDatabaseConstants.RegRootToMsiRegRoot[viewModel.SelectedItem.RegistryRoot];
                string selectedNodeRegistryKey = viewModel.SelectedItem.RegistryKeyNoRoot;
                var registryKeys = viewModel.SelectedItem.Items.Select(item => item.RegistryKey).ToList();
                RegistryPermissionEditorViewModel registryPermissionEditorViewModel = new RegistryPermissionEditorViewModel(selectedNodeRegistryRoot, selectedNodeRegistryKey, registryKeys);
                WindowManager.CreateWindow<RegistryPermissionEditorWindow>(registryPermissionEditorViewModel, true);
                registryPermissionEditorViewModel.ShowModalWindow();
            }
            else
                await ProLicenseFeatureController.ShowProRequiredWindow();
        }

        /// <summary>
        /// Root nodes have no key of their own to lock, so permissions are only offered below them.
        /// </summary>
        private bool CanEditPermissions()
        {
            return viewModel.SelectedItem != null && !viewModel.SelectedItem.IsRoot;
        }

        /// <summary>
        /// Deletes the MsiLockPermissionsEx rows that lock the selected node's values, behind the
        /// same Pro license check as editing.
        /// </summary>
        private async void RemovePermissions()
        {
            if (ProLicenseFeatureController.IsProLicense)
            {
                // Comes back null when the table is missing or nothing matches, otherwise as a
                // non-empty list.
                var rowsToDelete = GetExistingPermissions(viewModel.SelectedItem);
                if (rowsToDelete.IsNotEmpty())
                {
                    var lockPermissionsTable = MsiDatabaseManager.GetDatabase().FindTable("MsiLockPermissionsEx");
                    lockPermissionsTable.DeleteRows(rowsToDelete, null);
                }
            }
            else
                await ProLicenseFeatureController.ShowProRequiredWindow();
        }

        private ICollection<MsiDataRow> GetExistingPermissions(RegistryTreeViewNode node)
        {
            // Lock objects are the RegistryKey values of the selected node's items. The matching
            // rows of every lock object are returned, with Table set to Registry.
            var lockObjects = viewModel.SelectedItem.Items.Select(item => item.RegistryKey);
            // The lock permissions table exists only once permissions have been added, so a
            // missing table means there is nothing to return.
            var msiLockPermissionsExTable = MsiDatabaseManager.GetDatabase().FindTable("MsiLockPermissionsEx");
            if (msiLockPermissionsExTable != null)
            {
                var rowResults = lockObjects
                    .SelectMany(lockObject => msiLockPermissionsExTable.FindRows().Where("Table", "Registry").Where("LockObject", lockObject).GetResultList())
                    .ToList();
                if (rowResults.Count > 0)
                    return rowResults;
            }
            return null;
        }

        /// <summary>
        /// Enabled only when the node reports permissions applied, so removal is not offered for
        /// keys without lock rows.
        /// </summary>
        private bool CanRemovePermissions()
        {
            return viewModel.SelectedItem != null && !viewModel.SelectedItem.IsRoot && viewModel.SelectedItem.IsPermissionsApplied;
        }

        /// <summary>
        /// Menu text that marks the feature as Pro-only when no Pro license is active.
        /// </summary>
        public string EditPermissionsHeader
        {
            get {
                if (!ProLicenseFeatureController.IsProLicense)
                    return "Edit Permissions *Pro";
                else
                    return "Edit Permissions";
            }
        }

        /// <summary>
        /// Same license marker as the edit header, for the remove entry.
        /// </summary>
        public string RemovePermissionsHeader
        {
            get {
                if (!ProLicenseFeatureController.IsProLicense)
                    return "Remove Permissions *Pro";
                else
                    return "Remove Permissions";
            }
        }
    }
}
