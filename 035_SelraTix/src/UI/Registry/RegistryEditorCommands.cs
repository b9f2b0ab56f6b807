/*
 * Builds the ICommand objects that a registry editor view binds to, and carries them out against
 * one shared RegistryEditorViewModel. The commands read the view model's SelectedItem (a tree node
 * for a key) and SelectedRegistry/SelectedRegistries (value rows shown in a grid). They change the
 * MSI database's Registry, RemoveRegistry and MsiLockPermissionsEx tables, then refresh or rebuild
 * the tree. Bulk work runs inside WorkerWithProgressDialog actions. Several commands suppress
 * application events and tree rebuilding while rows change, then lift the suppression and publish
 * one event or rebuild once. Import and the two add commands also register the
 * AllocateRegistrySpace, WriteRegistryValues and RemoveRegistryValues standard actions through
 * CustomActionService.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Primitives;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Services.Permissions;
using SelraTix.Services.Registry;
using SelraTix.Shared;
using SelraTix.UI.Common;
using SelraTix.UI.Permissions;
using SelraTix.Utils;
using SelraTix.ViewModels;
using SelraTix.Views;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using CustomActionService = SelraTix.Msi.Builder.CustomActionService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SelraTix.UI.Registry
{
    public class RegistryEditorCommands
    {
        /// <summary>
        /// Shared editor state that every command and predicate reads: the selected tree node, the
        /// selected value rows, the flyout controller and the tree-rebuild controls.
        /// </summary>
        private readonly RegistryEditorViewModel _viewModel;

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

        /// <summary>
        /// Pairs each execute method with its Can... predicate, which the command uses to decide
        /// whether it is enabled. Methods returning Task go through AsyncCommandDelegate.
        /// ShowRegistryTableCommand and ImportRegistryWithParamsCommand are built without a
        /// predicate.
        /// </summary>
        public RegistryEditorCommands(RegistryEditorViewModel viewModel)
        {
            _viewModel = viewModel;

            ImportRegistryCommand = new AsyncCommandDelegate(ImportRegistry, CanImportRegistry);
            ExportRegistryCommand = new AsyncCommandDelegate(ExportRegistry, CanExportRegistry);
            AddNewRegistryTreeItemCommand = new CommandDelegate(AddNewRegistryTreeItem, CanAddNewRegistryTreeItem);
            DeleteRegistryTreeItemCommand = new AsyncCommandDelegate(DeleteRegistryTreeItem, CanDeleteRegistryTreeItem);
            RenameRegistryCommand = new CommandDelegate(RenameRegistry, CanRenameRegistry);
            FinishEditingRegistryCommand = new AsyncCommandDelegate(FinishEditingRegistry, CanFinishEditingRegistry);
            CancelEditingRegistryCommand = new CommandDelegate(CancelEditingRegistry, CanCancelEditingRegistry);
            RemoveAllSubkeysOnInstallCommand = new AsyncCommandDelegate(RemoveAllSubkeysOnInstall, CanRemoveAllSubkeysOnInstall);
            CopyKeyNameCommand = new CommandDelegate(CopyKeyName, CanCopyKeyName);
            AddNewRegistryDataGridItemCommand = new CommandDelegate(AddNewRegistryDataGridItem, CanAddNewRegistryDataGridItem);
            DeleteRegistryDataGridItemCommand = new AsyncCommandDelegate(DeleteRegistryDataGridItem, CanDeleteRegistryDataGridItem);
            RemoveSelectedRegistryOnInstallCommand = new CommandDelegate(RemoveSelectedRegistryOnInstall, CanRemoveSelectedRegistryOnInstall);
            OpenRegistryInTableEditorCommand = new CommandDelegate(OpenRegistryInTableEditor, CanOpenRegistryInTableEditor);
            ShowRegistryTableCommand = new CommandDelegate(ShowRegistryTable);
            TextSearchCommand = new CommandDelegate<string>(TextSearch, CanTextSearch);
            // Binds to the overload that takes file paths, so no file dialog is shown. That
            // overload registers the standard actions only when at least one file was read and the
            // user did not cancel.
            ImportRegistryWithParamsCommand = new AsyncCommandDelegate<ICollection<string>>(ImportRegistry);
            EditPermissionsCommand = new CommandDelegate(EditPermissions, CanEditPermissions);
            RemovePermissionsCommand = new CommandDelegate(RemovePermissions, CanRemovePermissions);
        }

        #region Command Implementations

        /// <summary>
        /// Asks the user for .reg files and imports them. The three AddStandartAction calls after
        /// the await run however the import ended, including when the user picked Cancel in the
        /// bracket prompt.
        /// </summary>
        private async Task ImportRegistry()
        {
            ICollection<string> filePaths = WindowManager.OpenFileDialog(".reg", "Registry Files|*.reg", true);
            await ImportRegistry(filePaths);

            DependencyManager.Find<CustomActionService>().AddStandartAction("AllocateRegistrySpace", 1550, "NOT Installed");
            DependencyManager.Find<CustomActionService>().AddStandartAction("WriteRegistryValues", 5000, null);
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveRegistryValues", 2600, null);
        }

        // direct execution with param
        private async Task ImportRegistry(ICollection<string> filePaths)
        {
            // Assigned inside the worker lambda and read only after ExecuteAction has been
            // awaited.
            IEnumerable<RegImportFile> importFiles = null;

            var readFileWorker = new WorkerWithProgressDialog();
            await readFileWorker.ExecuteAction(() =>
            {
                readFileWorker.SetMessage("Reading *.reg files ...");
                importFiles = DependencyManager.Find<RegistryImportExportService>().ReadRegFiles(filePaths);
            });

            if (importFiles.IsNotEmpty())
            {
                // Prompts only when some file has 64-bit paths and no 32-bit ones. Choosing
                // "Import as x86" clears the 64-bit flag on every file that has 64-bit paths,
                // including files that also have 32-bit paths and did not trigger the prompt.
                if (importFiles.Any(file => file.Has64BitPaths && !file.Has32BitPaths))
                {
                    var settings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "Import as x64",
                        NegativeButtonText = "Import as x86",
                        ColorScheme = MetroDialogColorScheme.Theme,
                        DefaultButtonFocus = MessageDialogResult.Affirmative
                    };

                    if (await WindowManager.ShowMessageAsync(string.Empty, "How do you want to import HKEY_LOCAL_MACHINE\\SOFTWARE entries?", MessageDialogStyle.AffirmativeAndNegative, settings) == MessageDialogResult.Negative)
                    {
                        importFiles.Where(importFile => importFile.Has64BitPaths).ForEach(importFile => importFile.SetHas64BitPath(false));
                    }
                }

                // Finds items whose key, name or value holds a literal square bracket. "[~]" is
                // first swapped for a null character so it is not counted. In MSI formatted text,
                // "[~]" is the null separator of multi-string values. For example, a value "a[~]b"
                // is not flagged, but "a[1]" is.
                var squareBrackets = importFiles.SelectMany(x => x.Items).Where(x => x.GetImportRegistryKey().Replace("[~]", "\0").Contains("[") ||
                                                                                                       x.GetImportRegistryKey().Replace("[~]", "\0").Contains("]") ||
                                                                                                       x.GetImportRegistryName().Replace("[~]", "\0").Contains("[") ||
                                                                                                       x.GetImportRegistryName().Replace("[~]", "\0").Contains("]") ||
                                                                                                       x.GetImportRegistryValue().Replace("[~]", "\0").Contains("[") ||
                                                                                                       x.GetImportRegistryValue().Replace("[~]", "\0").Contains("]")).ToList();

                if (squareBrackets.IsNotEmpty())
                {
                    var settings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "Yes",
                        NegativeButtonText = "No",
                        FirstAuxiliaryButtonText = "Cancel",
                        ColorScheme = MetroDialogColorScheme.Theme
                    };

                    // "Yes" escapes the brackets on the flagged items only. "No" imports them
                    // unchanged. "Cancel" returns before anything is written.
                    MessageDialogResult result = await WindowManager.ShowMessageAsync(string.Empty, "*.reg file contains registry keys, names and values with square brackets - [ or ]. Do you want to replace them with escaped format - [\\[] or [\\]]", MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, settings);
                    if (result == MessageDialogResult.Affirmative)
                    {
                        squareBrackets.ForEach(x => x.EscapeBrackets());
                    }
                    else if (result == MessageDialogResult.FirstAuxiliary)
                        return;
                }

                var importFileWorker = new WorkerWithProgressDialog();
                // Passes each progress message and fraction reported by the import service to the
                // progress dialog.
                var callback = new ProgressCallback(c =>
                {
                    importFileWorker.SetMessage(c.Message);
                    importFileWorker.SetProgress(c.Progress);
                }, ProgressCallback.MessageSeverity.NORMAL);

                await importFileWorker.ExecuteAction(() =>
                {
                    try
                    {
                        // Events are suppressed on all threads while Import writes rows, so no
                        // event is raised for each row. After that, a single RegistryImportedEvent
                        // is published. The finally block lifts the suppression again when Import
                        // throws. On success, Unsuppress is called twice.
                        DependencyManager.Find<ApplicationEventManager>().SuppressForAllThreads<ApplicationEvent>();
                        DependencyManager.Find<RegistryImportExportService>().Import(importFiles, callback);
                        DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
                        
                        // fire event after needed to rebuild registry treeview
                        DependencyManager.Find<ApplicationEventManager>().PublishEvent(new RegistryImportedEvent());
                        // Waiting for the rebuild keeps the progress dialog open until the tree
                        // matches the imported rows.
                        _viewModel.RebuildRegistryTree();
                        _viewModel.WaitForBuildToComplete();
                    }
                    finally
                    {
                        DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
                    }
                });

                // The status bar gets the local time of day in 24-hour form, such as "14:05:09".
                var statusBarModel = new StatusBarUpdateModel($"{ DateTime.Now.ToString("HH:mm:ss")}", "Registries imported");
                DependencyManager.Find<GenericStatusBarViewModel>().UpdateStatusBar(statusBarModel);
                DependencyManager.Find<CustomActionService>().AddStandartAction("AllocateRegistrySpace", 1550, "NOT Installed");
                DependencyManager.Find<CustomActionService>().AddStandartAction("WriteRegistryValues", 5000, null);
                DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveRegistryValues", 2600, null);
            }
        }

        private bool CanImportRegistry()
        {
            return true;
        }

        /// <summary>
        /// Exports the selected tree node to a .reg file chosen in a save dialog. If the dialog is
        /// cancelled or returns an empty file name, nothing is exported and the status bar is not
        /// updated.
        /// </summary>
        private async Task ExportRegistry()
        {
            var dlg = new SaveFileDialog
            {
                DefaultExt = ".reg",
                Filter = "Registry Files|*.reg"
            };

            var result = dlg.ShowDialog();
            if (result.GetValueOrDefault() && !string.IsNullOrEmpty(dlg.FileName))
            {
                var exportFileWorker = new WorkerWithProgressDialog();
                await exportFileWorker.ExecuteAction(() =>
                {
                    DependencyManager.Find<IRegistryImportExportService>().Export(_viewModel.SelectedItem, dlg.FileName);
                });

                var statusBarModel = new StatusBarUpdateModel($"{DateTime.Now.ToString("HH:mm:ss")}", "Registries exported");
                DependencyManager.Find<GenericStatusBarViewModel>().UpdateStatusBar(statusBarModel);
            }
        }

        private bool CanExportRegistry()
        {
            return _viewModel.SelectedItem != null;
        }

        /// <summary>
        /// Adds a placeholder child node at index 0 under the selected node and starts editing its
        /// name. Only TempEditedValue is set. FinishEditingRegistry and CancelEditingRegistry treat
        /// a node with an empty DisplayValue as an unsaved new key. No database row is written
        /// until editing finishes.
        /// </summary>
        private void AddNewRegistryTreeItem()
        {
            MsiDataTable registryTable = MsiDatabaseManager.GetDatabase().FindTable("Registry");

            var newKey = new RegistryTreeViewNode
            {
                TempEditedValue = "New Key #1"
            };

            _viewModel.SelectedItem.IsExpanded = true;
            _viewModel.SelectedItem.InsertChildNode(newKey, 0);
            _viewModel.SelectedItem.RefreshChildren();

            _viewModel.SelectedItem.IsSelected = false;
            _viewModel.SelectedItem = newKey;

            newKey.IsEditing = true;

            DependencyManager.Find<CustomActionService>().AddStandartAction("AllocateRegistrySpace", 1550, "NOT Installed");
            DependencyManager.Find<CustomActionService>().AddStandartAction("WriteRegistryValues", 5000, null);
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveRegistryValues", 2600, null);
        }

        private bool CanAddNewRegistryTreeItem()
        {
            return _viewModel.SelectedItem != null && !_viewModel.SelectedItem.IsEditing;
        }

        /// <summary>
        /// Gathers the underlying rows of the value items on the selected node and on every node
        /// beneath it. A key with no values adds no rows. It hands them to CascadeDeleteRows and
        /// returns the rows that were deleted, so RemoveAllSubkeysOnInstall can tell whether
        /// anything was removed. After the delete, component key paths are re-evaluated for the
        /// deleted rows.
        /// </summary>
        private async Task<IEnumerable<MsiDataRow>> DeleteRegistryTreeItem()
        {
            var callback = new CascadeActionCallbacks
            {
                CompletedAfterEvent = (worker, deletedRows) =>
                {
                    worker.SetMessage("Updating component key paths...");
                    ComponentUtils.EvaluateKeyPathOrCleanup(deletedRows);
                }
            };

            var rowsToDelete = new List<MsiDataRow>();

            _viewModel.SelectedItem.WalkTreeDownWithAction(node => node.Items.ForEach(x => rowsToDelete.Add(x.UnderliningRow)));
            return await DependencyManager.Find<CascadeActionViewModel>().CascadeDeleteRows(rowsToDelete, callback);
        }

        private bool CanDeleteRegistryTreeItem()
        {
            // Root hive nodes cannot be deleted, renamed or have their permissions edited.
            return _viewModel.SelectedItem != null && !_viewModel.SelectedItem.IsRoot;
        }

        private void RenameRegistry()
        {
            // Seeds the edit text with the current name, so FinishEditingRegistry cancels if the
            // user changes nothing.
            _viewModel.SelectedItem.TempEditedValue = _viewModel.SelectedItem.DisplayValue;
            _viewModel.SelectedItem.IsEditing = true;
        }

        private bool CanRenameRegistry()
        {
            return _viewModel.SelectedItem != null && !_viewModel.SelectedItem.IsRoot;
        }

        /// <summary>
        /// Chooses how to end an edit. It cancels when the text is empty or matches the current
        /// name without regard to case; for example, renaming "Foo" to "FOO" cancels. It also
        /// cancels for a new node whose name matches a sibling's name without regard to case. The
        /// duplicate-sibling check applies only to new nodes. Otherwise, a node with an empty
        /// DisplayValue is added as a new key and any other node is renamed.
        /// </summary>
        private async Task FinishEditingRegistry()
        {
            if (_viewModel.SelectedItem.TempEditedValue.IsEmpty() ||
                _viewModel.SelectedItem.TempEditedValue.Equals(_viewModel.SelectedItem.DisplayValue, StringComparison.OrdinalIgnoreCase) ||
                (_viewModel.SelectedItem.DisplayValue.IsEmpty() && _viewModel.SelectedItem.Parent.Children.FirstOrDefault(x => _viewModel.SelectedItem.TempEditedValue.Equals(x.DisplayValue, StringComparison.OrdinalIgnoreCase)) != null))
            {
                CancelEditingRegistry();
            }
            else if (_viewModel.SelectedItem.DisplayValue.IsEmpty())
            {
                FinishEditingRegistryWithAdd();
            }
            else
            {
                await FinishEditingRegistryWithRename();
            }
        }

        private void FinishEditingRegistryWithAdd()
        {
            try
            {
                // Tree rebuilding stays suppressed while the row is added and the placeholder is
                // swapped out. The finally block lifts it even if adding the row throws.
                _viewModel.SuppressTreeRebuild();

                string newKeyRoot = _viewModel.SelectedItem.RegistryRoot;
                // The full key is the parent's RegistryKey plus the new name. The path stored in
                // the row drops the root and one separator. For example, root "R", parent key
                // "R\A" and name "B" give "R\A\B" and path "A\B". This relies on the parent key
                // starting with the root.
                string fullPath = ((RegistryTreeViewNode)_viewModel.SelectedItem.Parent).RegistryKey + "\\" + _viewModel.SelectedItem.TempEditedValue;
                string path = fullPath.Substring(newKeyRoot.Length + 1);
                // In the MSI Registry table, a row named "+" means the key itself is created on
                // install.
                MsiDataRow row = AddRegistryRow(newKeyRoot, path, "+");

                var parentNode = _viewModel.SelectedItem.Parent;
                // The placeholder is removed and the node is rebuilt from the new row, so the tree
                // reflects the stored data. ApplyChildrenOrder then puts the new node in its place
                // among its siblings.
                parentNode.RemoveChildNode(_viewModel.SelectedItem);

                // append last key and its children
                _viewModel.AppendTreeFromRow(row, MsiDatabaseManager.GetDatabase().IsPerMachineInstallation(), true);
                parentNode.ApplyChildrenOrder();

                _viewModel.RefreshView();
                _viewModel.SelectRegistryTreeViewItem(fullPath);
            }
            finally
            {
                _viewModel.UnsuppressTreeRebuild();
            }
        }

        private async Task FinishEditingRegistryWithRename()
        {
            // Held in a local because the worker uses the node after SelectedItem may have
            // changed.
            var selectedItemToEdit = _viewModel.SelectedItem;

            var parent = (RegistryTreeViewNode)selectedItemToEdit.Parent;
            var registryKeyWithoutRoot = parent.RegistryKeyNoRoot;

            // The old and new relative paths join the parent's key without the root directly to
            // the node name, with no separator added.
            string oldPath = registryKeyWithoutRoot + selectedItemToEdit.DisplayValue;
            string newPath = registryKeyWithoutRoot + selectedItemToEdit.TempEditedValue;
            string newKey = selectedItemToEdit.RegistryRoot + "\\" + newPath;

            // The node shows the new name and leaves edit mode before the rows are rewritten.
            selectedItemToEdit.DisplayValue = selectedItemToEdit.TempEditedValue;
            selectedItemToEdit.TempEditedValue = null;
            selectedItemToEdit.IsEditing = false;

            var tableChanges = new List<CellModifiedInfo>();

            var editRegistryWorker = new WorkerWithProgressDialog();
            await editRegistryWorker.ExecuteAction(() =>
            {
                try
                {
                    editRegistryWorker.SetMessage("Preparing to update registry keys...");

                    // The Registry view stays open, and events and tree rebuilding stay
                    // suppressed, for the whole loop. The success path and the catch block each
                    // undo all three.
                    MsiDatabaseManager.GetDatabase().FindTable("Registry").OpenView();
                    DependencyManager.Find<ApplicationEventManager>().SuppressForAllThreads<ApplicationEvent>();
                    _viewModel.SuppressTreeRebuild();

                    var rowsToUpdate = new List<MsiDataRow>();
                    // Collects the value rows of the renamed key and of all keys beneath it. Each
                    // row's Key must be rewritten.
                    selectedItemToEdit.WalkTreeDownWithAction(x => rowsToUpdate.AddRange(x.Items.Select(y => y.UnderliningRow)));

                    int i = 0, size = rowsToUpdate.Count;
                    foreach (MsiDataRow row in rowsToUpdate)
                    {
                        i++;
                        editRegistryWorker.SetMessage($"Updating registry key {i}/{size}");
                        editRegistryWorker.SetProgress((double)i / size);

                        // Strips the old path by its length and puts the new path in front. For
                        // example, with old path A\Old and new path A\New, Key A\Old\Sub becomes
                        // Sub and then A\New\Sub, and Key A\Old becomes A\New. The prefix is
                        // removed by length only; its text is not compared. A Key with no
                        // backslash is replaced by the new path outright.
                        string oldPathSubKey = row["Key"].ValueAsString();

                        // remove rootkey and keys of old parent
                        if (oldPathSubKey.Contains("\\"))
                        {
                            oldPathSubKey = oldPathSubKey.Substring(oldPath.Replace("\\\\", "\\").Length).TrimStart('\\');
                            row["Key"].Value = (newPath.Replace("\\\\", "\\") + "\\" + oldPathSubKey).TrimEnd('\\').TrimStart('\\');
                        }
                        else
                            row["Key"].Value = newPath.TrimStart('\\');

                        // Old and new primary keys are the same because only the Key column
                        // changes.
                        tableChanges.Add(new CellModifiedInfo(row.Table.TableName, row.PrimaryKey, row.PrimaryKey, "Key", row["Key"].Value));
                    }

                    editRegistryWorker.SetMessage("Updating registry tree...");
                    MsiDatabaseManager.GetDatabase().FindTable("Registry").CloseView();
                    _viewModel.UnsuppressTreeRebuild();
                    DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();

                    // fire event after needed to rebuild registry treeview
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new BulkCellUpdateEvent(tableChanges));
                    _viewModel.WaitForBuildToComplete();

                    _viewModel.SelectRegistryTreeViewItem(newKey);

                }
                catch (Exception)
                {
                    MsiDatabaseManager.GetDatabase().FindTable("Registry").CloseView();
                    DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
                    _viewModel.UnsuppressTreeRebuild();

                    throw;
                }
            });
        }

        private bool CanFinishEditingRegistry()
        {
            return _viewModel.SelectedItem != null && _viewModel.SelectedItem.IsEditing;
        }

        /// <summary>
        /// For an unsaved new node, removes the placeholder and selects its parent again. For a
        /// rename, drops the edit and selects the node again by its key after refreshing the view.
        /// With nothing being edited, it closes the flyout if it is open.
        /// </summary>
        private void CancelEditingRegistry()
        {
            if (_viewModel.SelectedItem != null && _viewModel.SelectedItem.IsEditing)
            {
                if (_viewModel.SelectedItem.DisplayValue.IsEmpty())  //remove new node
                {
                    var parent = (RegistryTreeViewNode)_viewModel.SelectedItem.Parent;

                    parent.RemoveChildNode(_viewModel.SelectedItem);
                    parent.RefreshChildren();
                    _viewModel.SelectedItem = parent;
                }
                else
                {
                    var selectedItem = _viewModel.SelectedItem;

                    _viewModel.SelectedItem.IsEditing = false;
                    _viewModel.SelectedItem.TempEditedValue = null;

                    _viewModel.RefreshView();
                    _viewModel.SelectRegistryTreeViewItem(selectedItem.RegistryKey);
                }
            }
            else if (_viewModel.RegistryFlyoutController.IsFlyoutOpened)
            {
                _viewModel.RegistryFlyoutController.CloseFlyoutCommand.Execute(null);
            }
        }

        private bool CanCancelEditingRegistry()
        {
            return (_viewModel.SelectedItem != null && _viewModel.SelectedItem.IsEditing) || _viewModel.RegistryFlyoutController.IsFlyoutOpened;
        }

        /// <summary>
        /// Switches the selected key between a Registry "+" row and a RemoveRegistry "-" row, after
        /// deleting the rows of the key's whole subtree. The remove flag, key and root are read
        /// first, because the delete removes the rows behind them. If the cascade deletes nothing,
        /// only tree rebuilding is restored. In the MSI RemoveRegistry table, "-" removes the key
        /// and all its subkeys on install.
        /// </summary>
        private async Task RemoveAllSubkeysOnInstall()
        {
            bool isRemoveRegistryCurrentlySelected = _viewModel.SelectedItem.IsRemoveRegistry;

            // The trailing separator is dropped before the key is stored; for example,
            // "software\acme\" becomes "software\acme".
            string currentKey = _viewModel.SelectedItem.RegistryKeyNoRoot.TrimEnd('\\');
            string currentRoot = _viewModel.SelectedItem.RegistryRoot;
            _viewModel.SuppressTreeRebuild();

            if ((await DeleteRegistryTreeItem()).Count() > 0)
            {
                var removeSubKeysWorker = new WorkerWithProgressDialog();
                removeSubKeysWorker.ExecuteAction(() =>
                {
                    try
                    {
                        removeSubKeysWorker.SetMessage("Preparing registry tree...");

                        if (isRemoveRegistryCurrentlySelected)
                        {
                            removeSubKeysWorker.SetMessage("Creating new registry item...");
                            AddRegistryRow(currentRoot, currentKey, "+");
                        }
                        else
                        {
                            removeSubKeysWorker.SetMessage("Creating new remove registry item...");
                            CreateRemoveRegistryRow(currentRoot, currentKey, "-");
                        }
                    }
                    finally
                    {
                        removeSubKeysWorker.SetMessage("Updating registry tree...");
                        // The finally block lifts the rebuild suppression and rebuilds once,
                        // whether or not creating the row succeeded.
                        _viewModel.UnsuppressTreeRebuild();
                        _viewModel.RebuildRegistryTree();
                        _viewModel.RefreshView();
                    }
                });
            }
            else
            {
                _viewModel.UnsuppressTreeRebuild();
            }
        }

        /// <summary>
        /// Besides excluding root nodes, this blocks the software\ and software\microsoft\ keys,
        /// compared without regard to case. That stops these keys from being turned into remove-all
        /// entries.
        /// </summary>
        private bool CanRemoveAllSubkeysOnInstall()
        {
            return _viewModel.SelectedItem != null
                && !_viewModel.SelectedItem.IsRoot
                && !_viewModel.SelectedItem.RegistryKeyNoRoot.Equals("software\\", StringComparison.OrdinalIgnoreCase)
                && !_viewModel.SelectedItem.RegistryKeyNoRoot.Equals("software\\microsoft\\", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Moves one selected value between the Registry and RemoveRegistry tables. It deletes the
        /// value's row, then adds the counterpart row with the same root, key and name. The markers
        /// are swapped: a remove row named "-" becomes a Registry "+" row, and a Registry "+" row
        /// becomes a RemoveRegistry "-" row.
        /// </summary>
        private void RemoveSelectedRegistryOnInstall()
        {
            var removeSelectedWorker = new WorkerWithProgressDialog();
            removeSelectedWorker.ExecuteAction(() =>
            {
                try
                {
                    _viewModel.SuppressTreeRebuild();
                    removeSelectedWorker.SetMessage("Preparing registry tree...");

                    bool isRemoveRegistryCurrentlySelected = _viewModel.SelectedRegistry.IsRemoveRegistry;

                    string currentKey = _viewModel.SelectedItem.RegistryKeyNoRoot;
                    string currentRoot = _viewModel.SelectedItem.RegistryRoot;
                    string currentName = _viewModel.SelectedRegistry.Name;

                    _viewModel.SelectedRegistry.UnderliningRow.Table.DeleteRow(_viewModel.SelectedRegistry.UnderliningRow);

                    if (isRemoveRegistryCurrentlySelected)
                    {
                        removeSelectedWorker.SetMessage("Creating new registry item...");
                        AddRegistryRow(currentRoot, currentKey, "-".Equals(currentName) ? "+" : currentName);
                    }
                    else
                    {
                        removeSelectedWorker.SetMessage("Creating new remove registry item...");
                        CreateRemoveRegistryRow(currentRoot, currentKey, "+".Equals(currentName) ? "-" : currentName);
                    }
                }
                finally
                {
                    removeSelectedWorker.SetMessage("Updating registry tree...");
                    _viewModel.UnsuppressTreeRebuild();
                    _viewModel.RebuildRegistryTree();
                    _viewModel.RefreshView();
                }
            });
        }

        /// <summary>
        /// Creates and adds a Registry row and returns it. The root name maps to the MSI numeric
        /// root. The component is the root's component name plus "_C", and it is inserted only if
        /// it does not already exist. The primary key starts as "Reg_1", and
        /// KeyGenerationMode.OnlyAppendIfExists on the Registry column governs what happens when
        /// that key is already taken.
        /// </summary>
        private MsiDataRow AddRegistryRow(string root, string key, string name)
        {
            MsiDataTable table = MsiDatabaseUtils.FindOrInitPredefinedTable("Registry");
            string componentName = MsiDatabaseConstants.RegComponentNames[root] + "_C";

            MsiDataRow row = table.CreateRow();
            row["Registry"].Value = "Reg_1";
            row["Root"].Value = MsiDatabaseConstants.RegRootToMsiRegRoot[root];
            row["Key"].Value = key;
            row["Name"].Value = name;
            row["Component_"].Value = componentName;

            table.AddRow(row, new AddRowSettings()
            {
                PkColumnToAppend = "Registry",
                KeyGenerationMode = KeyGenerationMode.OnlyAppendIfExists
            });

            MsiDatabaseUtils.InsertNewComponentIfNotExists(componentName);
            return row;
        }

        private void CreateRemoveRegistryRow(string root, string key, string name)
        {
            MsiDataTable table = MsiDatabaseUtils.FindOrInitPredefinedTable("RemoveRegistry");
            // The "RemoveRegistry" prefix puts removal rows in a component separate from the
            // Registry rows for the same root.
            string componentName = "RemoveRegistry" + MsiDatabaseConstants.RegComponentNames[root] + "_C";

            MsiDataRow row = table.CreateRow();
            row["RemoveRegistry"].Value = "RemoveRegistry_1";
            row["Root"].Value = MsiDatabaseConstants.RegRootToMsiRegRoot[root];
            row["Key"].Value = key;
            row["Name"].Value = name;
            row["Component_"].Value = componentName;

            table.AddRow(row, new AddRowSettings()
            {
                PkColumnToAppend = "RemoveRegistry",
                KeyGenerationMode = KeyGenerationMode.OnlyAppendIfExists
            });

            MsiDatabaseUtils.InsertNewComponentIfNotExists(componentName);
        }

        /// <summary>
        /// Excludes the "+" row, which marks creation of the key itself, and values with an empty
        /// name. Neither kind can be moved to the removal table.
        /// </summary>
        private bool CanRemoveSelectedRegistryOnInstall()
        {
            return _viewModel.SelectedRegistry != null
                && !_viewModel.SelectedItem.IsRoot
                && !_viewModel.SelectedRegistry.Name.Equals("+")
                && !_viewModel.SelectedRegistry.Name.Equals(string.Empty);
        }

        private void CopyKeyName()
        {
            // Copies the key including its root. When the key is null, the clipboard is cleared so
            // an earlier key is not pasted by mistake.
            var key = _viewModel.SelectedItem.RegistryKey;
            if (key != null)
            {
                Clipboard.SetText(key.ToString());
            }
            else
            {
                Clipboard.Clear();
            }
        }

        private bool CanCopyKeyName()
        {
            return _viewModel.SelectedItem != null;
        }

        private void AddNewRegistryDataGridItem()
        {
            // The dialog is modal, so the standard actions below are registered only after it
            // closes, whether or not a row was added.
            var addRegistryRowViewModel = new AddRegistryRowViewModel(_viewModel.SelectedItem);

            // we need to wait for the window to be closed, so its imperative to spawn it as a modal dialog
            WindowManager.CreateWindow<AddRegistryRowWindow>(addRegistryRowViewModel, true, false);
            addRegistryRowViewModel.ShowWindow();

            DependencyManager.Find<CustomActionService>().AddStandartAction("AllocateRegistrySpace", 1550, "NOT Installed");
            DependencyManager.Find<CustomActionService>().AddStandartAction("WriteRegistryValues", 5000, null);
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveRegistryValues", 2600, null);
        }

        private bool CanAddNewRegistryDataGridItem()
        {
            return _viewModel.SelectedItem != null && !_viewModel.SelectedItem.IsEditing;
        }

        private async Task DeleteRegistryDataGridItem()
        {
            var callback = new CascadeActionCallbacks
            {
                CompletedAfterEvent = (worker, deletedRows) =>
                {
                    worker.SetMessage("Updating registry tree...");
                    ComponentUtils.EvaluateKeyPathOrCleanup(deletedRows);
                }
            };

            // SelectedRegistries is a non-generic collection. Cast throws InvalidCastException if
            // it holds anything other than RegistryTreeViewItem.
            List<MsiDataRow> rowsToDelete = _viewModel.SelectedRegistries.Cast<RegistryTreeViewItem>().Select(x => x.UnderliningRow).ToList();
            await DependencyManager.Find<CascadeActionViewModel>().CascadeDeleteRows(rowsToDelete, callback);
        }

        private bool CanDeleteRegistryDataGridItem()
        {
            return _viewModel.SelectedRegistries != null && _viewModel.SelectedRegistries.Cast<RegistryTreeViewItem>().IsNotEmpty();
        }

        private void OpenRegistryInTableEditor()
        {
            // Switches the main window to the table editor and selects the row's own table, so the
            // same path works for Registry and RemoveRegistry rows. It then selects the row by
            // primary key and closes the flyout.
            DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(_viewModel.SelectedRegistry.UnderliningRow.Table.TableName);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(_viewModel.SelectedRegistry.UnderliningRow.PrimaryKey);

            DependencyManager.Find<RegistryFlyoutController>().CloseFlyout();
        }

        private bool CanOpenRegistryInTableEditor()
        {
            return _viewModel.SelectedRegistry != null;
        }

        /// <summary>
        /// Each returned callback keeps its own counter, starting at zero. For example, with
        /// message "Deleting" and totalRows 4, the third call shows "Deleting 3/4" and sets
        /// progress to 0.75.
        /// </summary>
        private Action CreateRowDatabaseActionCallbackForWorker(WorkerWithProgressDialog worker, string message, int totalRows)
        {
            int counter = 0;
            return () =>
            {
                worker.SetMessage($"{message} {++counter}/{totalRows}");
                worker.SetProgress((double)counter / totalRows);
            };
        }

        /// <summary>
        /// Opens the table editor on the Registry table, and does nothing when the database has no
        /// such table.
        /// </summary>
        private void ShowRegistryTable()
        {
            MsiDataTable registryTable = MsiDatabaseManager.GetDatabase().FindTable("Registry");
            if (registryTable != null)
            {
                DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(registryTable.TableName);
            }
        }

        private void TextSearch(string textToSearch)
        {
            // The search starts from the current selection. When nothing is found, the selection
            // is left as it is.
            var foundItem = DependencyManager.Find<TextSearchService>().TextSearchRegistryTree(_viewModel.GetRoots(), _viewModel.SelectedItem, textToSearch);
            if (foundItem != null)
                _viewModel.SelectedItem = foundItem;
        }

        private bool CanTextSearch(string textToSearch)
        {
            return textToSearch.IsNotEmpty() && _viewModel.SelectedItem != null && !_viewModel.SelectedItem.IsEditing;
        }

        /// <summary>
        /// Only with a Pro license does it open a modal permission editor. The editor is given the
        /// key's MSI numeric root, its key without the root, and the RegistryKey of each value on
        /// the node. Without a Pro license it shows the Pro-required window. Because the method is
        /// async void, its exceptions are not returned to the command.
        /// </summary>
        private async void EditPermissions()
        {
            if (ProLicenseFeatureController.IsProLicense)
            {
                var rootHive = MsiDatabaseConstants.RegRootToMsiRegRoot[_viewModel.SelectedItem.RegistryRoot];
                var registryKey = _viewModel.SelectedItem.RegistryKeyNoRoot;
                var keyPaths = _viewModel.SelectedItem.Items.Select(item => item.RegistryKey).ToList();
                var permissionEditorViewModel = new RegistryPermissionEditorViewModel(rootHive, registryKey, keyPaths);

                WindowManager.CreateWindow<RegistryPermissionEditorWindow>(permissionEditorViewModel, true, false);
                permissionEditorViewModel.ShowModalWindow();
            }
            else
            {
                await ProLicenseFeatureController.ShowProRequiredWindow();
            }
        }

        private bool CanEditPermissions()
        {
            return _viewModel.SelectedItem != null && !_viewModel.SelectedItem.IsRoot;
        }

        private async void RemovePermissions()
        {
            if (ProLicenseFeatureController.IsProLicense)
            {
                // Only MsiLockPermissionsEx rows whose Table is "Registry" and whose LockObject
                // matches one of the node's value keys are deleted. Rows for other tables are left
                // alone.
                var existingPermissions = GetExistingPermissions();
                if (existingPermissions.IsNotEmpty())
                {
                    // remove has no additional actions
                    MsiDatabaseManager.GetDatabase().FindTable("MsiLockPermissionsEx").DeleteRows(existingPermissions);
                }
            }
            else
            {
                await ProLicenseFeatureController.ShowProRequiredWindow();
            }
        }

        private ICollection<MsiDataRow> GetExistingPermissions()
        {
            // Select is deferred, so the node's items are read when SelectMany below enumerates
            // this sequence. Each key runs its own query on the table.
            IEnumerable<string> lockObjects = _viewModel.SelectedItem.Items.Select(item => item.RegistryKey);
            var msiLockPermissionsExTable = MsiDatabaseManager.GetDatabase().FindTable("MsiLockPermissionsEx");
            if (msiLockPermissionsExTable != null)
            {
                // Returns the permission rows of every value key. Returns null when the table is
                // missing or no key has any rows.
                ICollection<MsiDataRow> existingPermissions = lockObjects.SelectMany(lockObject =>
                    msiLockPermissionsExTable.FindRows().Where("Table", "Registry").Where("LockObject", lockObject).GetResultList()
                ).ToList();

                if (existingPermissions.Count > 0)
                {
                    return existingPermissions;
                }
            }

            return null;
        }

        private bool CanRemovePermissions()
        {
            // Enabled only when the node reports that permissions are applied. This keeps
            // RemovePermissions from running on a key with nothing to delete.
            return _viewModel.SelectedItem != null && !_viewModel.SelectedItem.IsRoot && _viewModel.SelectedItem.IsPermissionsApplied;
        }
        #endregion
    }
}
