/*
 * View model for the file extension editor, where each model wraps a row of the "Extension" table.
 * It overrides the base class's database event handlers. When an event touches the Icon or ProgId
 * table, every model refreshes, and changes to ProgId also re-raise AllProgIds so the ProgId list
 * is read again. The commands open modal dialogs for icons, verbs and target files, and write the
 * result into the edited model or the Verb table. Verbs live in Verb rows keyed by the extension
 * through "Extension_". An edit deletes the old row and adds a new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.UI.Common;
using SelraTix.ViewModels;
using SelraTix.Views;
using File = System.IO.File;

namespace SelraTix.UI.FileExtensions
{
    public class FileExtensionEditorViewModel : GenericSmartUIEditorViewModel<FileExtensionEditorModel>
    {
        /// <summary>
        /// Changes to these tables can alter what every extension model shows, so any event
        /// touching one of them refreshes all models rather than only the affected row. Names are
        /// matched with case-sensitive default string equality.
        /// </summary>
        private static readonly IReadOnlyCollection<string> TablesRequiringFullRefresh = new List<string> { "Icon", "ProgId" }.AsReadOnly();

        public FileExtensionEditorViewModel()
        {
            SelectTargetCommand = new CommandDelegate(SelectTarget);
            SelectExtensionIconCommand = new CommandDelegate(SelectExtensionIcon);
            ShowExtensionTableCommand = new CommandDelegate(ShowExtensionTable);
            // ShowVerbRow dereferences SelectedVerb.Row.Table, so the command is only enabled when
            // the whole chain is present.
            ShowVerbRowCommand = new CommandDelegate(ShowVerbRow, () => SelectedVerb != null && SelectedVerb.Row != null && SelectedVerb.Row.Table != null);
            // AddVerb takes the foreign key from SelectedModel.Extension, so it needs a selected
            // model.
            AddVerbCommand = new CommandDelegate(AddVerb, () => SelectedModel != null);
            // Edit and remove both work on SelectedVerb and its row, so both are disabled when no
            // verb is selected.
            EditVerbCommand = new CommandDelegate(EditVerb, () => SelectedVerb != null);
            RemoveVerbCommand = new CommandDelegate(RemoveVerb, () => SelectedVerb != null);
            ExportImageCommands = new ExportImageCommands();
        }

        public ExportImageCommands ExportImageCommands { get; }

        public ICommand SelectExtensionIconCommand { get; }
        public ICommand ClearExtensionIconCommand { get; }
        public ICommand SelectTargetCommand { get; }

        public ICommand ShowExtensionTableCommand { get; } // Shows the Extension table in the table editor.

        public ICommand ShowVerbRowCommand { get; } // Shows the selected verbs row in the table editor.
        public ICommand AddVerbCommand { get; }
        public ICommand EditVerbCommand { get; }
        public ICommand RemoveVerbCommand { get; }

        public override bool IsViewSelected
        {
            get => base.IsViewSelected;

            // The ProgId list is only raised when the view becomes selected, not when it is
            // deselected, so changes made while the view was hidden show up on return.
            set
            {
                if (value)
                {
                    OnPropertyChanged(nameof(AllProgIds));
                }

                base.IsViewSelected = value;
            }
        }

        /// <summary>
        /// Computed again from the open database on every read and never cached, so the change
        /// notifications raised elsewhere are what keep bound lists current. It returns null when
        /// no database is open or there is no ProgId table. For example, a ProgId table with rows
        /// "A.1" and "B.2" yields those two strings, in the order the table enumerates its rows.
        /// </summary>
        public IEnumerable<string> AllProgIds
        {
            get
            {
                var database = MsiDatabaseManager.GetDatabase();
                if (database == null)
                {
                    return null;
                }

                var table = database.FindTable("ProgId");
                if (table == null)
                {
                    return null;
                }

                return table.Rows.Select(x => x["ProgId"].ValueAsString()).AsReadOnly();
            }
        }

        /// <summary>
        /// A plain auto-property: assigning it raises no property-change notification.
        /// </summary>
        public ExtensionVerbModel SelectedVerb { get; set; }

        /// <summary>
        /// The base handler runs first. Only the first added row's table is inspected, so all rows
        /// in one event are taken to belong to that table. For example, adding a ProgId row
        /// refreshes every model and the ProgId list, while adding a Verb row gets only the base
        /// handling.
        /// </summary>
        public override void OnRowsAdded(RowsAddedEvent @event)
        {
            base.OnRowsAdded(@event);

            var tableName = @event.AddedRows.First().Table.TableName;
            if (TablesRequiringFullRefresh.Contains(tableName))
            {
                Models.ForEach(model => model.Refresh());

                if ("ProgId".Equals(tableName))
                {
                    OnPropertyChanged(nameof(AllProgIds));
                }
            }
        }

        /// <summary>
        /// Same rule as for added rows: the first deleted row decides which table was affected.
        /// </summary>
        public override void OnRowsDeleted(RowsDeletedEvent @event)
        {
            base.OnRowsDeleted(@event);

            var tableName = @event.DeletedRows.First().Table.TableName;
            if (TablesRequiringFullRefresh.Contains(tableName))
            {
                Models.ForEach(model => model.Refresh());

                if ("ProgId".Equals(tableName))
                {
                    OnPropertyChanged(nameof(AllProgIds));
                }
            }
        }

        /// <summary>
        /// A single modified row triggers a full refresh when its table is Icon or ProgId.
        /// </summary>
        public override void OnRowModified(RowModifiedEvent @event)
        {
            base.OnRowModified(@event);

            var tableName = @event.DataObject.Table.TableName;
            if (TablesRequiringFullRefresh.Contains(tableName))
            {
                Models.ForEach(model => model.Refresh());

                if ("ProgId".Equals(tableName))
                {
                    OnPropertyChanged(nameof(AllProgIds));
                }
            }
        }

        public override void OnBulkCellUpdateEvent(BulkCellUpdateEvent @event)
        {
            base.OnBulkCellUpdateEvent(@event);

            // The table name of every modified cell is gathered, duplicates included, so one bulk
            // update that spans several tables is checked against all of them.
            var tables = @event.ModifiedCells.Select(x => x.TableName).ToList();
            if (tables.ContainsAtLeastOne(TablesRequiringFullRefresh))
            {
                Models.ForEach(model => model.Refresh());

                if (tables.Contains("ProgId"))
                {
                    OnPropertyChanged(nameof(AllProgIds));
                }
            }
        }

        /// <summary>
        /// A primary key change arrives as a deleted row and an added row. The base handler is not
        /// called here.
        /// </summary>
        public override void OnPrimaryKeyModified(PrimaryKeyModifiedEvent @event)
        {
            var tableName = @event.AddedRow.Table.TableName;

            // The QuickView is listening for changes to the model, and the model in this case is stored in the QuickView table.
            if (tableName.Equals(GetManagedTableName()))
            {
                // The model holding the old key is found by the deleted row's key and switched to
                // the added row. This keeps the same model instance, which the quick view is bound
                // to, on the renamed row.
                Models.SingleOrDefault(x => x.Row.PrimaryKey.Equals(@event.DeletedRow.PrimaryKey)).Replace(@event.AddedRow);
            }

            if (TablesRequiringFullRefresh.Contains(tableName))
            {
                Models.ForEach(model => model.Refresh());

                if ("ProgId".Equals(tableName))
                {
                    OnPropertyChanged(nameof(AllProgIds));
                }
            }
        }

        /// <summary>
        /// A refresh table that appears, disappears or is imported changes all of its rows at once,
        /// so every model is refreshed as with row events.
        /// </summary>
        public override void OnTableAdded(TableAddedEvent appEvent)
        {
            base.OnTableAdded(appEvent);

            var tableName = appEvent.Table.TableName;
            if (TablesRequiringFullRefresh.Contains(tableName))
            {
                Models.ForEach(model => model.Refresh());

                if ("ProgId".Equals(tableName))
                {
                    OnPropertyChanged(nameof(AllProgIds));
                }
            }
        }

        public override void OnTableDropped(TableDroppedEvent appEvent)
        {
            base.OnTableDropped(appEvent);

            var tableName = appEvent.Table.TableName;
            if (TablesRequiringFullRefresh.Contains(tableName))
            {
                Models.ForEach(model => model.Refresh());

                if ("ProgId".Equals(tableName))
                {
                    OnPropertyChanged(nameof(AllProgIds));
                }
            }
        }

        public override void OnTableImported(TableImportedEvent appEvent)
        {
            base.OnTableImported(appEvent);

            var tableName = appEvent.Table.TableName;
            if (TablesRequiringFullRefresh.Contains(tableName))
            {
                Models.ForEach(model => model.Refresh());

                if ("ProgId".Equals(tableName))
                {
                    OnPropertyChanged(nameof(AllProgIds));
                }
            }
        }

        /// <summary>
        /// After a database switch or close, AllProgIds is read again; with no open database it
        /// then yields null.
        /// </summary>
        public override void OnDatabaseChanged()
        {
            base.OnDatabaseChanged();
            OnPropertyChanged(nameof(AllProgIds));
        }

        public override void OnDatabaseClosed()
        {
            base.OnDatabaseClosed();
            OnPropertyChanged(nameof(AllProgIds));
        }

        /// <summary>
        /// CommitChanges runs first, so the row holds the edited values before it is added. The
        /// table may still exist only in memory, which is why it is added to the database only when
        /// AddedToDatabase is false.
        /// </summary>
        protected override void InsertNew()
        {
            EditedModel.CommitChanges();
            EditedModel.Row.Table.AddRow(EditedModel.Row);

            if (!EditedModel.Row.Table.AddedToDatabase)
            {
                EditedModel.Row.Table.Database.AddTable(EditedModel.Row.Table);
            }

            // Both standard actions are requested on every insert, not only for the first
            // extension.
            DependencyManager.Find<CustomActionService>().AddStandartAction("RegisterExtensionInfo", 4700, null);
            DependencyManager.Find<CustomActionService>().AddStandartAction("UnregisterExtensionInfo", 2800, null);
        }

        /// <summary>
        /// Rows of this table become the editor's models, and OnPrimaryKeyModified compares against
        /// this name.
        /// </summary>
        protected override string GetManagedTableName()
        {
            return "Extension";
        }

        protected override string GetLoadingDisplayValue()
        {
            return "Loading File Extension Editor";
        }

        /// <summary>
        /// The icon is applied only if the dialog was confirmed with a selection; its file name and
        /// icon are passed together to the edited model.
        /// </summary>
        private void SelectExtensionIcon()
        {
            var selectIconFromMsiViewModel = new SelectIconFromMsiViewModel();
            WindowManager.CreateWindow<SelectIconFromMsiWindow>(selectIconFromMsiViewModel, true);

            // The handler is attached before ShowModalWindow, so it is already in place when the
            // dialog closes.
            selectIconFromMsiViewModel.CloseWindowRequest += (o, e) =>
            {
                if (selectIconFromMsiViewModel.Confirmed && selectIconFromMsiViewModel.SelectedModel != null)
                {
                    EditedModel.SetIcon(selectIconFromMsiViewModel.SelectedModel.FileName, selectIconFromMsiViewModel.SelectedModel.Icon);
                }
            };

            selectIconFromMsiViewModel.ShowModalWindow();
        }

        /// <summary>
        /// Does nothing when the database has no Extension table. Otherwise it switches to the
        /// table editor first and then selects that table in it.
        /// </summary>
        private void ShowExtensionTable()
        {
            var table = MsiDatabaseManager.GetDatabase().FindTable("Extension");
            if (table == null)
            {
                return;
            }

            DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table.TableName);
        }

        /// <summary>
        /// Opens the table editor on the verb's own table, then selects its row by primary key, and
        /// closes the flyout if it is open.
        /// </summary>
        private void ShowVerbRow()
        {
            DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(SelectedVerb.Row.Table.TableName);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(SelectedVerb.Row.PrimaryKey);

            if (IsFlyoutOpened)
            {
                IsFlyoutOpened = false;
            }
        }

        /// <summary>
        /// The dialog is pre-filled only with the selected extension's key. On confirmation a Verb
        /// row is built from four columns; Sequence is not set here, unlike in EditVerb.
        /// </summary>
        private void AddVerb()
        {
            var extensionVerbViewModel = new ExtensionVerbViewModel(new ExtensionVerbEditWindowModel { ExtensionFK = SelectedModel.Extension });
            WindowManager.CreateWindow<FileExtensionAddVerb>(extensionVerbViewModel, true);
            extensionVerbViewModel.ShowModalWindow();
            // When the dialog is cancelled or returns no model, no row is written, but the
            // notifications below still fire.
            if (extensionVerbViewModel.Confirmed && extensionVerbViewModel.SelectedModel != null)
            {
                // Add the new row to the Verb table.
                var table = MsiDatabaseUtils.FindOrInitPredefinedTable("Verb");
                var newRow = table.CreateRow();
                newRow["Extension_"].Value = extensionVerbViewModel.SelectedModel.ExtensionFK;
                newRow["Verb"].Value = extensionVerbViewModel.SelectedModel.Verb;
                newRow["Command"].Value = extensionVerbViewModel.SelectedModel.Command;
                newRow["Argument"].Value = extensionVerbViewModel.SelectedModel.Argument;
                table.AddRow(newRow);
            }

            // Raised whether or not a row was added, so bindings on both models read their verb
            // data again.
            OnPropertyChanged(nameof(EditedModel));
            OnPropertyChanged(nameof(SelectedModel));
        }

        private void EditVerb()
        {
            var table = MsiDatabaseUtils.FindOrInitPredefinedTable("Verb");
            new ExtensionVerbModel(table.FindRows()
                .Where("Extension_", SelectedModel.Extension.SafeToString()).GetSingleResult());

            // The dialog is pre-filled with all five fields of the selected verb, including
            // Sequence.
            var extensionVerbViewModel = new ExtensionVerbViewModel(new ExtensionVerbEditWindowModel { Argument = SelectedVerb.Argument, Command = SelectedVerb.Command, ExtensionFK = SelectedVerb.ExtensionFK, Verb = SelectedVerb.Verb, Sequence = SelectedVerb.Sequence });
            WindowManager.CreateWindow<FileExtensionAddVerb>(extensionVerbViewModel, true);
            extensionVerbViewModel.ShowModalWindow();
            // A changed verb is written as a new row that replaces the old one. For example,
            // renaming verb "open" to "edit" deletes the "open" row and adds an "edit" row with
            // the same extension key. A key column can change this way without being edited in
            // place.
            if (extensionVerbViewModel.Confirmed && extensionVerbViewModel.SelectedModel != null)
            {
                // Add the new row to the Verb table.
                var newRow = table.CreateRow();
                newRow["Extension_"].Value = extensionVerbViewModel.SelectedModel.ExtensionFK;
                newRow["Verb"].Value = extensionVerbViewModel.SelectedModel.Verb;
                newRow["Command"].Value = extensionVerbViewModel.SelectedModel.Command;
                newRow["Argument"].Value = extensionVerbViewModel.SelectedModel.Argument;
                newRow["Sequence"].Value = extensionVerbViewModel.SelectedModel.Sequence;
                // The delete runs before the add, so the old row is already gone when a
                // replacement with the same key is added.
                table.DeleteRow(SelectedVerb.Row); // Convienient method for updating multiple fields.
                table.AddRow(newRow);
            }

            OnPropertyChanged(nameof(EditedModel));
            OnPropertyChanged(nameof(SelectedModel));
        }

        /// <summary>
        /// The row is deleted from the table it belongs to. The EditedModel and SelectedModel
        /// notifications then let bound verb lists drop it.
        /// </summary>
        private void RemoveVerb()
        {
            SelectedVerb.Row.Table.DeleteRow(SelectedVerb.Row);
            OnPropertyChanged(nameof(EditedModel));
            OnPropertyChanged(nameof(SelectedModel));
        }

        private void SelectTarget()
        {
            // The picker opens on the current target. On confirmation the target is set to the
            // chosen file's FileKey, not to a path.
            var selectFileFromMsiViewModel = new SelectFileFromMsiViewModel(EditedModel.Target, true);
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(selectFileFromMsiViewModel, true);
            selectFileFromMsiViewModel.ShowModalWindow();

            if (selectFileFromMsiViewModel.Confirmed && selectFileFromMsiViewModel.SelectedFile != null)
            {
                EditedModel.SetTarget(selectFileFromMsiViewModel.SelectedFile.FileKey);
            }
        }
    }
}
