/*
 * Presents the rows of the "IniFile" table as editor models, one for each distinct combination of
 * the FileName, DirProperty and Component_ column values. Database events rebuild or patch the
 * Models collection, mostly inside ExecuteAndManageSelections. Some events regroup the whole
 * table; row-level events move single rows between groups, using a FileName normalised by
 * DbFileNameUtils.GetTargetName to find the matching model. A new entry starts from a fresh table
 * row and is committed. After the commit, the RemoveIniValues and WriteIniValues standard actions
 * are registered. Commands open the raw table editor, a directory picker and a modal ini text
 * editor, and the last two write their result into the edited model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Shared;
using SelraTix.Views;

// ReSharper disable FormatStringProblem

namespace SelraTix.ViewModels
{
    /// <summary>
    /// Each IniFileEditorModel owns a list of rows that share one grouping key, so every path here
    /// that builds a model passes a row list, even when that list holds a single row.
    /// </summary>
    public class IniFileEditorViewModel : GenericSmartUIEditorViewModel<IniFileEditorModel>
    {
        public IniFileEditorViewModel()
        {
            // The remove command's CanExecute predicate is true only while SelectedModel is set,
            // so it stays disabled with nothing selected.
            RemoveSelectedCommand = new AsyncCommandDelegate(RemoveSelectedAsync, () => SelectedModel != null);
            ShowIniFileTableCommand = new CommandDelegate(ShowIniFileTable);
            SelectDirectoryCommand = new CommandDelegate(SelectDirectory);
            OpenIniEditorCommand = new CommandDelegate(OpenIniEditor);
        }

        public System.Windows.Input.ICommand ShowIniFileTableCommand { get; private set; }
        public System.Windows.Input.ICommand SelectDirectoryCommand { get; private set; }
        public System.Windows.Input.ICommand OpenIniEditorCommand { get; private set; }

        protected override IniFileEditorModel InitNewModel()
        {
            // If the database has no IniFile table yet, the predefined one is created, so a new
            // entry can be edited in a package without ini entries; the new row is wrapped in a
            // one-element list because the single-row InstantiateModel throws.
            var table = MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName()) ??
                        MsiDatabaseManager.GetDatabase().CreatePredefinedTable(GetManagedTableName());
            var newRow = table.CreateRow();
            return InstantiateModel(newRow.ToSingletonList());
        }

        protected override void OpenFlyout()
        {
            base.OpenFlyout();
            // AllComponents builds a new list on every read, and nothing else raises its change
            // notification, so raising it here makes the flyout re-read the Component table each
            // time it opens.
            OnPropertyChanged(nameof(AllComponents));
        }

        protected override void InsertNew()
        {
            EditedModel.Commit();

            // Registers RemoveIniValues with 3100 and WriteIniValues with 5100 as the
            // standard-action numbers, passing null as the third argument; this runs after Commit
            // has written the edited model.
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveIniValues", 3100, null);
            DependencyManager.Find<CustomActionService>().AddStandartAction("WriteIniValues", 5100, null);
        }

        protected override async System.Threading.Tasks.Task RemoveSelectedAsync()
        {
            // With one model selected and an empty multi-selection, only that model's rows are
            // deleted; otherwise the rows of every model in SelectedModels are flattened into one
            // list, which is empty when SelectedModels is empty.
            await OnDemandManagerSelectionAsync(async () =>
            {
                if (SelectedModel != null && SelectedModels.IsEmpty())
                {
                    await DependencyManager.Find<CascadeActionViewModel>()
                        .DeleteRows(SelectedModel.Rows.ToList(), null, false);
                }
                else
                {
                    await DependencyManager.Find<CascadeActionViewModel>().DeleteRows(
                        SelectedModels.SelectMany(x => x.Rows).ToList(), null, false);
                }
            });
        }

        public override void OnDatabaseOpened(DatabaseOpenedEvent appEvent)
        {
            // Shows the loading text through the optional progress callback and reports one
            // processed step at the end, even when the table is missing.
            appEvent.ProgressCallback?.SetMessage(GetLoadingDisplayValue());
            MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName());
            // The anonymous-type key compares by value, so rows with equal strings in all three
            // columns share one group; e.g. two rows ("a.ini","INSTALLDIR","C1") and one row
            // ("a.ini","INSTALLDIR","C2") yield two models. If there is no table, table? makes
            // models null and nothing is added.
            var models = table?.Rows.GroupBy(
                    x => new
                    {
                        FileName = x["FileName"].ValueAsString(),
                        DirProperty = x["DirProperty"].ValueAsString(),
                        ComponentFk = x["Component_"].ValueAsString(),
                    })
                .Select(x => InstantiateModel(x.ToList()));
            if (models != null)
            {
                Models.AddRange(models);
            }

            appEvent.ProgressCallback?.AddProcessed();
        }

        public override void OnDatabaseChanged()
        {
            // Any general database change clears and regroups the whole table, so no model built
            // before the change remains in the collection.
            ExecuteAndManageSelections(() =>
            {
                Models.Clear();
                MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName());
                var models = table?.Rows.GroupBy(
                        x => new
                        {
                            FileName = x["FileName"].ValueAsString(),
                            DirProperty = x["DirProperty"].ValueAsString(),
                            ComponentFk = x["Component_"].ValueAsString(),
                        })
                    .Select(x => InstantiateModel(x.ToList()));
                if (models != null)
                {
                    Models.AddRange(models);
                }
            });
        }

        public override void OnBulkCellUpdateEvent(BulkCellUpdateEvent @event)
        {
            // Reacts only when at least one modified cell belongs to the IniFile table. Regrouping
            // the full table then puts rows whose grouping columns changed into the correct model.
            if (@event.ModifiedCells.Select(x => x.TableName).Contains(GetManagedTableName()))
            {
                ExecuteAndManageSelections(() =>
                {
                    Models.Clear();

                    MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName());
                    var models = table?.Rows.GroupBy(
                            x => new
                            {
                                FileName = x["FileName"].ValueAsString(),
                                DirProperty = x["DirProperty"].ValueAsString(),
                                ComponentFk = x["Component_"].ValueAsString(),
                            })
                        .Select(x => InstantiateModel(x.ToList()));
                    if (models != null)
                    {
                        Models.AddRange(models);
                    }
                });
            }
        }

        public override void OnTableAdded(Database.Events.TableAddedEvent appEvent)
        {
            // Models built from the added table's rows are appended to the existing collection,
            // using the same grouping as the other handlers.
            if (appEvent.Table.TableName.Equals(GetManagedTableName()))
            {
                ExecuteAndManageSelections(() =>
                {
                    MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName());
                    var models = table?.Rows.GroupBy(
                            x => new
                            {
                                FileName = x["FileName"].ValueAsString(),
                                DirProperty = x["DirProperty"].ValueAsString(),
                                ComponentFk = x["Component_"].ValueAsString(),
                            })
                        .Select(x => InstantiateModel(x.ToList()));
                    if (models != null)
                    {
                        Models.AddRange(models);
                    }
                });
            }
        }

        public override void OnTableImported(TableImportedEvent appEvent)
        {
            if (appEvent.Table.TableName.Equals(GetManagedTableName()))
            {
                ExecuteAndManageSelections(() =>
                {
                    MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName());
                    var models = table?.Rows.GroupBy(
                            x => new
                            {
                                FileName = x["FileName"].ValueAsString(),
                                DirProperty = x["DirProperty"].ValueAsString(),
                                ComponentFk = x["Component_"].ValueAsString(),
                            })
                        .Select(x => InstantiateModel(x.ToList()));
                    if (models != null)
                    {
                        // An import hands the whole new grouping to Models.Reset instead of
                        // AddRange.
                        Models.Reset(models);
                    }
                });
            }
        }

        public override void OnTableDropped(TableDroppedEvent appEvent)
        {
            if (appEvent.Table.TableName.Equals(GetManagedTableName()))
            {
                ExecuteAndManageSelections(() =>
                {
                    // Dropping the table leaves no rows to show, so every model is cleared.
                    Models.Clear();
                });
            }
        }

        public override void OnRowsAdded(RowsAddedEvent appEvent)
        {
            // The event can carry rows from several tables, so only rows from the IniFile table
            // are grouped below.
            if (appEvent.AddedRows.Select(x => x.Table.TableName).Contains(GetManagedTableName()))
            {
                ExecuteAndManageSelections(() =>
                {
                    var addedModels = new List<IniFileEditorModel>();
                    var groupingByDirectory = appEvent.AddedRows.Where(x => x.Table.TableName.Equals(GetManagedTableName())).GroupBy(
                        x => new
                        {
                            FileName = x["FileName"].ValueAsString(),
                            DirProperty = x["DirProperty"].ValueAsString(),
                            ComponentFk = x["Component_"].ValueAsString(),
                        });
                    foreach (var group in groupingByDirectory)
                    {
                        // The grouped FileName is passed through GetTargetName(…, false) before
                        // the comparison, so models are matched on that converted form, not on the
                        // raw column value.
                        string fileName = DbFileNameUtils.GetTargetName(group.Key.FileName, false);
                        string dirProperty = group.Key.DirProperty;
                        string componentFk = group.Key.ComponentFk;
                        // SingleOrDefault throws InvalidOperationException if two models match, so
                        // this relies on the collection holding at most one model per key.
                        IniFileEditorModel model =
                            Models.SingleOrDefault(x => x.FileName.Equals(fileName) &&
                                                        x.DirProperty.Equals(dirProperty) &&
                                                        x.ComponentFk.Equals(componentFk));
                        if (model != null)
                        {
                            // Rows for an existing key join that model instead of creating a
                            // duplicate model for the same key.
                            model.AddRows(group);
                        }
                        else
                        {
                            model = InstantiateModel(group.ToList());
                            addedModels.Add(model);
                        }
                    }

                    if (addedModels.IsNotEmpty())
                    {
                        // New models are collected during the loop and added in one AddRange, and
                        // only when at least one was created.
                        Models.AddRange(addedModels);
                    }
                });
            }
        }

        public override void OnRowsDeleted(RowsDeletedEvent appEvent)
        {
            if (appEvent.DeletedRows.Select(x => x.Table.TableName).Distinct().Contains(GetManagedTableName()))
            {
                ExecuteAndManageSelections(() =>
                {
                    // ToList evaluates the grouping once before the loop changes the models.
                    var groupingByDirectory = appEvent.DeletedRows.Where(x => x.Table.TableName.Equals(GetManagedTableName()))
                        .GroupBy(
                            x => new
                            {
                                FileName = x["FileName"].ValueAsString(),
                                DirProperty = x["DirProperty"].ValueAsString(),
                                ComponentFk = x["Component_"].ValueAsString(),
                            }).ToList();
                    var removedModels = new List<IniFileEditorModel>();
                    foreach (var group in groupingByDirectory)
                    {
                        string fileName = DbFileNameUtils.GetTargetName(group.Key.FileName, false);
                        string dirProperty = group.Key.DirProperty;
                        string componentFk = group.Key.ComponentFk;
                        // Models without rows are left out of the search. Single throws if no
                        // remaining model matches a deleted group's key, so every deleted IniFile
                        // row is expected to belong to a shown model.
                        IniFileEditorModel model =
                            Models.Where(x => x.Rows.IsNotEmpty()).Single(x => x.FileName.Equals(fileName) &&
                                                                    x.DirProperty.Equals(dirProperty) &&
                                                                    x.ComponentFk.Equals(componentFk));
                        model.RemoveRows(group);
                        // Emptied models are only collected here and are removed together after
                        // the loop.
                        if (model.Rows.IsEmpty())
                        {
                            removedModels.Add(model);
                        }
                    }
                    Models.RemoveRange(removedModels);
                });
            }
        }

        public override void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
        {
            // DeletedRow is the row before the key change and AddedRow is the row after it; the
            // old row's model is found with Single on the normalised old key.
            if (appEvent.DeletedRow.Table.TableName.Equals(GetManagedTableName()))
            {
                string deletedRowFileName = DbFileNameUtils.GetTargetName(appEvent.DeletedRow["FileName"].ValueAsString(), false);
                string deletedRowDirProperty = appEvent.DeletedRow["DirProperty"].ValueAsString();
                string deletedRowComponentFk = appEvent.DeletedRow["Component_"].ValueAsString();
                IniFileEditorModel deletedRowModel = Models.Single(x => x.FileName.Equals(deletedRowFileName) &&
                                                                        x.DirProperty.Equals(deletedRowDirProperty) &&
                                                                        x.ComponentFk.Equals(deletedRowComponentFk));

                // This tests whether the table's primary key includes any grouping column, not
                // whether those values changed. When it does, the row may belong to a different
                // group and takes the move path below.
                if (appEvent.AddedRow.Table.GetPrimaryKeyColumns()
                    .Where(x =>
                        "FileName".Equals(x.ColumnName) ||
                        "DirProperty".Equals(x.ColumnName) ||
                        "Component_".Equals(x.ColumnName)).Any())
                {
                    // Primary key columns are value which are crucial for grouping. We have to switch referenced parent directory here or file name
                    deletedRowModel.RemoveRow(appEvent.DeletedRow);
                    // The lookup for the target group uses the added row's key values.
                    string addedRowFileName = DbFileNameUtils.GetTargetName(appEvent.AddedRow["FileName"].ValueAsString(), false);
                    string addedRowDirProperty = appEvent.AddedRow["DirProperty"].ValueAsString();
                    string addedRowComponentFk = appEvent.AddedRow["Component_"].ValueAsString();
                    IniFileEditorModel addedRowModel = Models.SingleOrDefault(x => x.FileName.Equals(addedRowFileName) &&
                                                                                   x.DirProperty.Equals(addedRowDirProperty) &&
                                                                                   x.ComponentFk.Equals(addedRowComponentFk));
                    // A row whose new key matches an existing model joins it; otherwise a new
                    // one-row model is appended.
                    if (addedRowModel != null)
                    {
                        addedRowModel.AddRow(appEvent.AddedRow);
                    }
                    else
                    {
                        Models.Add(InstantiateModel(appEvent.AddedRow.ToSingletonList()));
                    }

                    // Emptiness is checked only after the row has been re-added. If the new key
                    // matches the old model, that model gets the row back, is not empty, and is
                    // kept.
                    if (deletedRowModel.Rows.IsEmpty())
                    {
                        Models.Remove(deletedRowModel);
                    }
                }
                else
                {
                    // With no grouping column in the primary key, the row stays in its model and
                    // only the row instance is swapped.
                    deletedRowModel.ReplaceRow(appEvent.DeletedRow, appEvent.AddedRow);
                }
            }
        }

        public override void OnRowModified(RowModifiedEvent appEvent)
        {
            if (appEvent.DataObject.Row.Table.TableName.Equals(GetManagedTableName()))
            {
                ExecuteAndManageSelections(() =>
                {
                    // Changing one of the three grouping columns can move the row to another
                    // model; any other column only needs the owning model refreshed.
                    if ("FileName".Equals(appEvent.DataObject.Column.ColumnName) ||
                        "DirProperty".Equals(appEvent.DataObject.Column.ColumnName) ||
                        "Component_".Equals(appEvent.DataObject.Column.ColumnName))
                    {
                        // Single finds the one model holding a row with the modified row's primary
                        // key, and throws if none or several do.
                        var model = Models.Single(x => x.Rows.FirstOrDefault(y => y.PrimaryKey.Equals(appEvent.DataObject.Row.PrimaryKey)) != null);
                        // The model's own row instance is removed here and re-added to the target
                        // model below.
                        MsiDataRow outdatedRow = model.Rows.FirstOrDefault(y => y.PrimaryKey.Equals(appEvent.DataObject.Row.PrimaryKey));
                        model.RemoveRow(outdatedRow);
                        // The index is read after RemoveRow but before the model may be removed,
                        // so a new model takes the old position. E.g. a model at index 2 that
                        // empties is removed, and the new model is inserted at 2; if it does not
                        // empty, the new one goes to 2 and the old model shifts to 3.
                        int oldModelIndex = Models.IndexOf(model);
                        if (model.Rows.IsEmpty())
                        {
                            Models.Remove(model);
                        }

                        // The new key is read from the event's row, with FileName converted the
                        // same way as in the other handlers.
                        string fileName = DbFileNameUtils.GetTargetName(appEvent.DataObject.Row["FileName"].ValueAsString(), false);
                        string dirProperty = appEvent.DataObject.Row["DirProperty"].ValueAsString();
                        string componentFk = appEvent.DataObject.Row["Component_"].ValueAsString();
                        IniFileEditorModel modelForUpdated =
                            Models.SingleOrDefault(x => x.FileName.Equals(fileName) &&
                                                        x.DirProperty.Equals(dirProperty) &&
                                                        x.ComponentFk.Equals(componentFk));
                        if (modelForUpdated != null)
                        {
                            // The target model receives the row and is refreshed so its displayed
                            // values follow the added row.
                            modelForUpdated.AddRow(outdatedRow);
                            modelForUpdated.Refresh();
                        }
                        else
                        {
                            modelForUpdated = InstantiateModel(outdatedRow.ToSingletonList());
                            // Inserting at oldModelIndex keeps the moved entry near where the user
                            // saw it.
                            Models.Insert(oldModelIndex, modelForUpdated);
                        }

                        // Select the model holding the row when the previous one was removed
                        if (!Models.Contains(model))
                        {
                            SelectedModel = modelForUpdated;
                        }
                    }
                    else
                    {
                        // First returns the model holding the changed row. SingleOrDefault throws
                        // if one model holds two rows with that primary key.
                        Models.First(x => x.Rows.SingleOrDefault(y => y.PrimaryKey.Equals(appEvent.DataObject.Row.PrimaryKey)) != null)
                            .Refresh();
                    }
                });
            }
        }

        protected override string GetManagedTableName()
        {
            // This name filters every event handler and is used for each table lookup.
            return "IniFile";
        }

        protected override IniFileEditorModel InstantiateModel(MsiDataRow row)
        {
            // Rows are always grouped, so model construction here goes through the list overload,
            // and this overload refuses single-row construction.
            throw new NotSupportedException("Use InstantiateModel accepting collection of rows as param");
        }

        /// <summary>
        /// Because this method is virtual, a derived class can change how a model is built from its
        /// group of rows.
        /// </summary>
        protected virtual IniFileEditorModel InstantiateModel(List<MsiDataRow> rows)
        {
            return new IniFileEditorModel(rows);
        }

        private void ShowIniFileTable()
        {
            // Switches to the table editor and selects the IniFile table; does nothing when the
            // database has no such table.
            MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable("IniFile");
            if (table != null)
            {
                DependencyManager.Find<MainApplicationViewModel>().ShowEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table.TableName);
            }
        }

        private void SelectDirectory()
        {
            SelectDirectoryFromMsiViewModel viewModel = new SelectDirectoryFromMsiViewModel();
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel, true);
            viewModel.ShowModalWindow();
            // The picked directory is applied only when the dialog was confirmed and the selection
            // has a non-empty Directory value.
            if (viewModel.Confirmed && viewModel.SelectedDirectory != null && viewModel.SelectedDirectory.Directory.IsNotEmpty())
            {
                EditedModel.SetDirectory(viewModel.SelectedDirectory);
            }
        }

        public IEnumerable<string> AllComponents
        {
            get
            {
                // Returns null when no database is open or it has no Component table. Otherwise it
                // returns the Component column values, sorted with the default string comparer, as
                // a new read-only list.
                MsiDataTable table = MsiDatabaseManager.GetDatabase()?.FindTable("Component");
                return table?.Rows.Select(x => x["Component"].ValueAsString()).OrderBy(x => x).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Exposes the shared ini action map so the view can bind to it.
        /// </summary>
        public IDictionary<int, string> IniFileActions => MsiDatabaseConstants.IniFileActions;

        protected override string GetLoadingDisplayValue()
        {
            // This text is shown through the progress callback while OnDatabaseOpened groups the
            // rows.
            return "Loading Ini File Editor";
        }

        private void OpenIniEditor()
        {
            // The editor starts with the model's ini text, or an empty string when there is none,
            // and is restricted to the "Ini File" language.
            ScriptEditorViewModel viewModel = new ScriptEditorViewModel {Text = EditedModel.IniFile.IsNotEmpty() ? EditedModel.IniFile : ""};
            viewModel.SetLanguage("Ini File");
            viewModel.SetSupportedLanguages(new[] {"Ini File"});
            WindowManager.CreateWindow<ScriptEditorWindow>(viewModel, true);
            // The window title is set to the file name only when there is one; otherwise the
            // editor's own title stays.
            if (EditedModel.FileName.IsNotEmpty())
            {
                viewModel.WindowTitle = EditedModel.FileName;
            }

            viewModel.ShowModalWindow();

            // The text is written back only on confirmation, so cancelling leaves the model
            // unchanged.
            if (viewModel.IsConfirmed)
            {
                EditedModel.IniFile = viewModel.Text;
            }
        }

        protected override void ShowTableRow()
        {
            // Everything here works from the selected model's first row; the jump happens only
            // when that row has a table.
            if (SelectedModel.Rows.FirstOrDefault().Table != null)
            {
                if (IsFlyoutOpened)
                {
                    // The flyout is closed before switching views so it does not stay open over
                    // the table editor.
                    IsFlyoutOpened = false;
                }
                DependencyManager.Find<MainApplicationViewModel>().ShowEditorCommand.Execute(null);
                // Queries the table again by the first row's primary key, so the grid selects the
                // row as it is stored now.
                MsiDataRow result = SelectedModel.Rows.FirstOrDefault().Table.FindRows().Where(SelectedModel.Rows.FirstOrDefault().PrimaryKey).GetSingleResult();
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(SelectedModel.Rows.FirstOrDefault().Table.TableName);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(result.PrimaryKey);
            }
        }

        protected override MsiDataRowPrimaryKey GetPrimaryKeyFromModel(IniFileEditorModel model)
        {
            // A model is identified by its first row's primary key; First throws if the model has
            // no rows.
            return model.Rows.First().PrimaryKey;
        }
    }
}
