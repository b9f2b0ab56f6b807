/*
 * Keeps a list of editor models in step with the "IniFile" table of the open MSI database, where
 * each model gathers the rows that share the same FileName, DirProperty and Component_ values.
 * Database notifications (open, change, bulk cell updates, table add, import and drop, and row
 * add, delete, modify and key change) either rebuild that list or patch single groups, and every
 * handler does its work on the UI thread. The commands open the raw table in the table editor,
 * pick a directory from the package, and edit the whole INI text in a modal script editor whose
 * confirmed text is committed through the edited model. Inserting an entry also registers the
 * RemoveIniValues and WriteIniValues standard actions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;

namespace SelraTix.UI.IniFiles;
public class IniFileEditorViewModel : GenericSmartUIEditorViewModel<IniFileEditorModel>
{
    public IniFileEditorViewModel()
    {
        // Remove is enabled only while a single model is selected, but RemoveSelectedAsync also
        // handles a multi-selection when one exists.
        RemoveSelectedCommand = new AsyncCommandDelegate(RemoveSelectedAsync, () => SelectedModel != null);
        ShowIniFileTableCommand = new CommandDelegate(ShowIniFileTable);
        SelectDirectoryCommand = new CommandDelegate(SelectDirectory);
        OpenIniEditorCommand = new CommandDelegate(OpenIniEditor);
    }

    public ICommand ShowIniFileTableCommand { get; private set; }
    public ICommand SelectDirectoryCommand { get; private set; }
    public ICommand OpenIniEditorCommand { get; private set; }

    /// <summary>
    /// Raising the change for AllComponents before the base setter runs makes bound views read the
    /// component list again each time this view is shown, because AllComponents is recomputed from
    /// the database on every read and not cached.
    /// </summary>
    public override bool IsViewSelected
    {
        get => base.IsViewSelected;
        set
        {
            if (value == true)
            {
                OnPropertyChanged(nameof(AllComponents));
            }
            base.IsViewSelected = value;
        }
    }

    /// <summary>
    /// Returns the Component key values sorted by ordinal string order, for example rows "C_B" and
    /// "C_A" give ["C_A", "C_B"]; it is null when no database is open or the database has no
    /// Component table.
    /// </summary>
    public IEnumerable<string> AllComponents => MsiDatabaseManager.GetDatabase()?.FindTable("Component")?.Rows.Select(x => x["Component"].ValueAsString()).OrderBy(x => x).ToList().AsReadOnly();

    public IDictionary<int, string> IniFileActions => MsiDatabaseConstants.IniFileActions;

    /// <summary>
    /// Initial load: it shows the loading message, builds one model per group of IniFile rows,
    /// reports one processed step to the progress callback, then prepares the blank model used for
    /// new entries.
    /// </summary>
    public override void OnDatabaseOpened(DatabaseOpenedEvent appEvent)
    {
        new Action(() =>
        {
            appEvent.ProgressCallback?.SetMessage(GetLoadingDisplayValue());

            // Rows are grouped on the raw column values; for example three rows with FileName
            // "app.ini" and DirProperty "INSTALLDIR", two with Component_ "C1" and one with "C2",
            // give two models.
            this.Models.AddRange(MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName())?.Rows.GroupBy(x => new { FileName = x["FileName"].ValueAsString(), DirProperty = x["DirProperty"].ValueAsString(), ComponentFk = x["Component_"].ValueAsString() }).Select(x => this.InstantiateModel(x.ToList())));
            appEvent.ProgressCallback?.AddProcessed();

            this.InitNewModelForEditing();
        }).RunOnUIThread();
    }

    public override void OnDatabaseChanged()
    {
        new Action(() =>
        {
            // Reset replaces the whole list, and the empty sequence is passed when the table is
            // missing so the list is emptied instead of receiving null.
            this.Models.Reset(MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName())?.Rows.GroupBy(x => new { FileName = x["FileName"].ValueAsString(), DirProperty = x["DirProperty"].ValueAsString(), ComponentFk = x["Component_"].ValueAsString() }).Select(x => this.InstantiateModel(x.ToList())) ?? Enumerable.Empty<IniFileEditorModel>());

            this.InitNewModelForEditing();
        }).RunOnUIThread();
    }

    public override void OnBulkCellUpdateEvent(BulkCellUpdateEvent @event)
    {
        new Action(() =>
        {
            // Reacts only when at least one modified cell belongs to the IniFile table; the list
            // is cleared and fully regrouped, since edited cells may move rows between groups.
            if (@event.ModifiedCells.Select(x => x.TableName).Contains(this.GetManagedTableName()) == true)
            {
                this.Models.Clear();
                this.Models.AddRange(MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName())?.Rows.GroupBy(x => new { FileName = x["FileName"].ValueAsString(), DirProperty = x["DirProperty"].ValueAsString(), ComponentFk = x["Component_"].ValueAsString() }).Select(x => this.InstantiateModel(x.ToList())));
            }
        }).RunOnUIThread();
    }

    public override void OnTableAdded(TableAddedEvent appEvent)
    {
        new Action(() =>
        {
            if (appEvent.Table.TableName.Equals(this.GetManagedTableName()) == true)
            {
                // An added table is grouped and its models are appended without clearing the
                // existing list.
                this.Models.AddRange(MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName())?.Rows.GroupBy(x => new { FileName = x["FileName"].ValueAsString(), DirProperty = x["DirProperty"].ValueAsString(), ComponentFk = x["Component_"].ValueAsString() }).Select(x => this.InstantiateModel(x.ToList())));
            }
        }).RunOnUIThread();
    }

    public override void OnTableImported(TableImportedEvent appEvent)
    {
        new Action(() =>
        {
            if (appEvent.Table.TableName.Equals(this.GetManagedTableName()) == true)
            {
                // An imported table replaces the whole list through Reset instead of appending to
                // it.
                this.Models.Reset(MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName())?.Rows.GroupBy(x => new { FileName = x["FileName"].ValueAsString(), DirProperty = x["DirProperty"].ValueAsString(), ComponentFk = x["Component_"].ValueAsString() }).Select(x => this.InstantiateModel(x.ToList())));
            }
        }).RunOnUIThread();
    }

    public override void OnTableDropped(TableDroppedEvent appEvent)
    {
        new Action(() =>
        {
            if (appEvent.Table.TableName.Equals(this.GetManagedTableName()) == true)
            {
                // Dropping the table leaves no rows to show, so every model is removed.
                this.Models.Clear();
            }
        }).RunOnUIThread();
    }

    public override void OnRowsAdded(RowsAddedEvent appEvent)
    {
        new Action(() =>
        {
            // Only rows of the IniFile table are processed, and they are grouped by the same three
            // columns used for a full load.
            if (appEvent.AddedRows.Select(x => x.Table.TableName).Contains(this.GetManagedTableName()) == true)
            {
                List<IniFileEditorModel> newModels = new List<IniFileEditorModel>();
                foreach (var group in appEvent.AddedRows.Where(x => x.Table.TableName.Equals(this.GetManagedTableName())).GroupBy(x => new { FileName = x["FileName"].ValueAsString(), DirProperty = x["DirProperty"].ValueAsString(), ComponentFk = x["Component_"].ValueAsString() }))
                {
                    // The model's FileName is compared against the GetTargetName form of the raw
                    // column value, not the raw value itself.
                    var fileName = DbFileNameUtils.GetTargetName(group.Key.FileName);
                    var dirProperty = group.Key.DirProperty;
                    var componentFk = group.Key.ComponentFk;

                    // SingleOrDefault throws when two models match the same key, so the list must
                    // hold at most one model per FileName, DirProperty and Component_ combination.
                    IniFileEditorModel model = this.Models.SingleOrDefault(x => x.FileName.Equals(fileName) && x.DirProperty.Equals(dirProperty) && x.ComponentFk.Equals(componentFk));
                    if (model != null)
                    {
                        model.AddRows(group.ToList());
                    }
                    else
                    {
                        model = this.InstantiateModel(group.ToList());
                        newModels.Add(model);
                    }
                }

                // Models for new groups are collected during the loop and added with a single
                // AddRange afterwards.
                if (newModels.IsNotEmpty() == true)
                {
                    this.Models.AddRange(newModels);
                }
            }
        }).RunOnUIThread();
    }

    public override void OnRowsDeleted(RowsDeletedEvent appEvent)
    {
        new Action(() =>
        {
            if (appEvent.DeletedRows.Select(x => x.Table.TableName).Distinct().Contains(this.GetManagedTableName()) == true)
            {
                // The grouping is materialised with ToList before the loop, so it is computed
                // once.
                var groupedRows = appEvent.DeletedRows
                    .Where(x => x.Table.TableName.Equals(this.GetManagedTableName()))
                    .GroupBy(x => new { FileName = x["FileName"].ValueAsString(), DirProperty = x["DirProperty"].ValueAsString(), ComponentFk = x["Component_"].ValueAsString() }).ToList();

                List<IniFileEditorModel> emptyModels = new List<IniFileEditorModel>();
                foreach (var group in groupedRows)
                {
                    var fileName = DbFileNameUtils.GetTargetName(group.Key.FileName);
                    var dirProperty = group.Key.DirProperty;
                    var componentFk = group.Key.ComponentFk;

                    // Only models that still hold rows are searched; Single throws when no model
                    // or more than one model matches, so every deleted row must belong to a group
                    // that is currently shown.
                    IniFileEditorModel model = this.Models.Where(x => x.Rows.IsNotEmpty()).Single(x => x.FileName.Equals(fileName) && x.DirProperty.Equals(dirProperty) && x.ComponentFk.Equals(componentFk));
                    model.RemoveRows(group.ToList());
                    if (model.Rows.IsEmpty() == true)
                    {
                        // Selected model is edited, dont mess with it
                        if (model.InFileContentUpdating == true)
                        {
                            continue;
                        }

                        // Emptied models are collected and removed together in one RemoveRange
                        // after all groups are handled.
                        emptyModels.Add(model);
                    }
                }

                this.Models.RemoveRange(emptyModels);
            }
        }).RunOnUIThread();
    }

    /// <summary>
    /// When the table's primary key includes a grouping column, the row is taken out of its old
    /// model and placed in the model matching the added row's values, or in a new model; otherwise
    /// the row is swapped in place inside its current model.
    /// </summary>
    public override void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
    {
        new Action(() =>
        {
            if (appEvent.DeletedRow.Table.TableName.Equals(this.GetManagedTableName()) == true)
            {
                var fileName = DbFileNameUtils.GetTargetName(appEvent.DeletedRow["FileName"].ValueAsString());
                var dirProperty = appEvent.DeletedRow["DirProperty"].ValueAsString();
                var componentFk = appEvent.DeletedRow["Component_"].ValueAsString();

                IniFileEditorModel model = this.Models.Single(x => x.FileName.Equals(fileName) && x.DirProperty.Equals(dirProperty) && x.ComponentFk.Equals(componentFk));

                // The check looks only at which columns form the primary key, not at whether the
                // grouping values actually changed.
                if (appEvent.AddedRow.Table.GetPrimaryKeyColumns().Where(x => ("FileName".Equals(x.ColumnName) == true) || ("DirProperty".Equals(x.ColumnName) == true) || ("Component_".Equals(x.ColumnName) == true)).Any() == true)
                {
                    model.RemoveRow(appEvent.DeletedRow);
                    // This lookup uses the key read from the added row.
                    fileName = DbFileNameUtils.GetTargetName(appEvent.AddedRow["FileName"].ValueAsString());
                    dirProperty = appEvent.AddedRow["DirProperty"].ValueAsString();
                    componentFk = appEvent.AddedRow["Component_"].ValueAsString();
                    // If the key values did not change, this finds the same model, which gets the
                    // row back before the emptiness check below and so stays in the list.
                    IniFileEditorModel newModel = this.Models.SingleOrDefault(x => x.FileName.Equals(fileName) && x.DirProperty.Equals(dirProperty) && x.ComponentFk.Equals(componentFk));
                    if (newModel != null)
                    {
                        newModel.AddRow(appEvent.AddedRow);
                    }
                    else
                    {
                        this.Models.Add(this.InstantiateModel(appEvent.AddedRow));
                    }

                    // The old model is removed only after the row has been placed, and only when
                    // no rows are left in it.
                    if (model.Rows.IsEmpty() == true)
                    {
                        this.Models.Remove(model);
                    }
                }
                else
                {
                    model.ReplaceRow(appEvent.DeletedRow, appEvent.AddedRow);
                }
            }
        }).RunOnUIThread();
    }

    public override void OnRowModified(RowModifiedEvent appEvent)
    {
        new Action(() =>
        {
            if (appEvent.DataObject.Row.Table.TableName.Equals(this.GetManagedTableName()) == true)
            {
                // Record can be moved to another group
                if ("FileName".Equals(appEvent.DataObject.Column.ColumnName) == true || "DirProperty".Equals(appEvent.DataObject.Column.ColumnName) == true || "Component_".Equals(appEvent.DataObject.Column.ColumnName) == true)
                {
                    // The owning model is found by primary key; Single requires exactly one model
                    // holding a row with that key.
                    var oldModel = this.Models.Single(x => x.Rows.FirstOrDefault(y => y.PrimaryKey.Equals(appEvent.DataObject.Row.PrimaryKey)) != null);
                    // The row instance held by the model is the one moved, not the event's row
                    // object.
                    var updatedRow = oldModel.Rows.FirstOrDefault(y => y.PrimaryKey.Equals(appEvent.DataObject.Row.PrimaryKey));

                    oldModel.RemoveRow(updatedRow);
                    // The index is taken before a possible removal, so a newly created model is
                    // inserted where the old group stood.
                    var insertIndex = this.Models.IndexOf(oldModel);
                    if (oldModel.Rows.IsEmpty() == true)
                    {
                        this.Models.Remove(oldModel);
                    }

                    // The new group key is read from the event's row, which already carries the
                    // edited value.
                    var fileName = DbFileNameUtils.GetTargetName(appEvent.DataObject.Row["FileName"].ValueAsString());
                    var dirProperty = appEvent.DataObject.Row["DirProperty"].ValueAsString();
                    var componentFk = appEvent.DataObject.Row["Component_"].ValueAsString();

                    var newModel = this.Models.SingleOrDefault(x => x.FileName.Equals(fileName) && x.DirProperty.Equals(dirProperty) && x.ComponentFk.Equals(componentFk));
                    if (newModel != null)
                    {
                        newModel.AddRow(updatedRow);
                    }
                    else
                    {
                        newModel = this.InstantiateModel(updatedRow);
                        this.Models.Insert(insertIndex, newModel);
                    }

                    // When the old group disappeared, selection moves to the model that now holds
                    // the row so the edited entry stays selected.
                    if (this.Models.Contains(oldModel) == false)
                    {
                        this.SelectedModel = newModel;
                    }
                }
                else
                {
                    // Edits to other columns keep the row in its group, so only the owning model
                    // is refreshed.
                    this.Models.First(x => x.Rows.SingleOrDefault(y => y.PrimaryKey.Equals(appEvent.DataObject.Row.PrimaryKey)) != null).Refresh();
                }
            }
        }).RunOnUIThread();
    }

    /// <summary>
    /// The edited model is committed first, then both standard actions are requested with the
    /// values 3100 and 5100 passed as given.
    /// </summary>
    protected override void InsertNew()
    {
        EditedModel.Commit();

        // Add standard action
        DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveIniValues", 3100);
        DependencyManager.Find<CustomActionService>().AddStandartAction("WriteIniValues", 5100);
    }

    /// <summary>
    /// A single selection is used only when the multi-selection list is empty; in both cases only
    /// rows flagged AddedToTable are handed to the cascade delete.
    /// </summary>
    protected override async Task RemoveSelectedAsync()
    {
        List<MsiDataRow> rows;

        if (this.SelectedModel != null && this.SelectedModels.IsEmpty() == true)
        {
            rows = this.SelectedModel.Rows.Where(row => row.AddedToTable == true).ToList();
        }
        else
        {
            rows = this.SelectedModels.SelectMany(x => x.Rows).Where(row => row.AddedToTable == true).ToList();
        }

        await DependencyManager.Find<CascadeActionViewModel>().CascadeDeleteRows(rows);
    }

    protected override string GetManagedTableName()
    {
        return "IniFile";
    }

    /// <summary>
    /// Virtual factory used by every path that builds a model from a list of grouped rows.
    /// </summary>
    protected virtual IniFileEditorModel InstantiateModel(List<MsiDataRow> rows) => new IniFileEditorModel(rows: rows);

    protected override string GetLoadingDisplayValue()
    {
        return "Loading Ini File Editor";
    }

    /// <summary>
    /// The first row of the selected model stands for the whole group; nothing happens when that
    /// row has no table.
    /// </summary>
    protected override void ShowTableRow()
    {
        if (this.SelectedModel.Rows.FirstOrDefault()?.Table != null)
        {
            if (IsFlyoutOpened == true)
            {
                IsFlyoutOpened = false;
            }

            DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
            // The row is looked up again in its table by primary key, and that found row's key is
            // the one selected in the table editor.
            var existingRow = this.SelectedModel.Rows.FirstOrDefault().Table.FindRows().Where(this.SelectedModel.Rows.FirstOrDefault().PrimaryKey).GetSingleResult();
            DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(this.SelectedModel.Rows.FirstOrDefault().Table.TableName);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(existingRow.PrimaryKey);
        }
    }

    protected override MsiDataRowPrimaryKey GetPrimaryKeyFromModel(IniFileEditorModel model)
    {
        // The first row's key represents the model; First throws when the model has no rows.
        return model.Rows.First().PrimaryKey;
    }

    private void ShowIniFileTable()
    {
        // Does nothing when the open database has no IniFile table.
        var table = MsiDatabaseManager.GetDatabase().FindTable("IniFile");
        if (table != null)
        {
            DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table.TableName);
        }
    }

    private void SelectDirectory()
    {
        // The dialog starts at the edited model's current DirProperty.
        var viewModel = new SelectDirectoryFromMsiViewModel(EditedModel.DirProperty);
        var window = WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel);
        viewModel.ShowModalWindow();

        // The directory is applied only when the dialog was confirmed and returned a non-empty
        // directory.
        if (viewModel.Confirmed == true && viewModel.SelectedDirectory != null && viewModel.SelectedDirectory.Directory.IsNotEmpty() == true)
        {
            EditedModel.SetDirectory(viewModel.SelectedDirectory);
        }
    }

    private void OpenIniEditor()
    {
        var viewModel = new ScriptEditorViewModel();
        // The editor starts with the current INI content, or with an empty string when there is
        // none.
        if (EditedModel.IniFileContent.IsNotEmpty() == true)
        {
            viewModel.Text = this.EditedModel.IniFileContent;
        }
        else
        {
            viewModel.Text = string.Empty;
        }

        viewModel.SetLanguage("Ini File");
        viewModel.SetSupportedLanguages(new string[] { "Ini File" });
        var window = WindowManager.CreateWindow<ScriptEditorWindow>(viewModel);

        // The window title is set to the file name only when one has been entered.
        if (EditedModel.FileName.IsNotEmpty() == true)
        {
            viewModel.WindowTitle = EditedModel.FileName;
        }

        viewModel.ShowModalWindow();

        // On confirmation the text is stored on the edited model and then committed through the
        // model's own command; a cancelled dialog leaves the model unchanged.
        if (viewModel.IsConfirmed == true)
        {
            EditedModel.IniFileContent = viewModel.Text;
            this.EditedModel.CommitIniFileContentCommand.Execute(null);
        }
    }
}
