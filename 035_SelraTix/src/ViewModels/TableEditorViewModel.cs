using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;

using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.UI.FileEditor;
using SelraTix.Views;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// The raw table editor: the list of tables, the rows of the selected table and the table and
    /// row actions of its context menus. The registered instance follows the open database through
    /// the application events; the compare window makes its own read-only instance over another
    /// database. The view hands in the focus and column-fitting actions, since the view model has
    /// no reference to the grids.
    /// </summary>
    public class TableEditorViewModel : NotifyPropertyChangedSupport
    {
        private readonly TableEditorTableRegistry _tableRegistry;
        private readonly ICollectionView _visibleTables;
        private readonly ObservableList<TableEditorRow> _selectedRows = new ObservableList<TableEditorRow>();
        private TableEditorTable _selectedTable;
        private TableEditorRow _selectedRow;
        private string _filterText;
        private bool _hideEmptyTables;
        private bool _isReadOnly;

        public TableEditorViewModel()
            : this(MsiDatabaseManager.GetDatabase, DependencyManager.Find<DirectoryTree>())
        {
        }

        public TableEditorViewModel(Func<MsiDatabase> databaseProvider, DirectoryTree directoryTree)
        {
            _tableRegistry = new TableEditorTableRegistry(databaseProvider, directoryTree);
            _visibleTables = new CollectionViewSource { Source = _tableRegistry.Tables }.View;
            _visibleTables.Filter = item => ((TableEditorTable)item).IsVisible;

            AddRowCommand = new CommandDelegate(AddRow, CanEditSelectedTable);
            DeleteRowsCommand = new AsyncCommandDelegate(DeleteRows, () => CanEditSelectedTable() && SelectedRows.Cast<TableEditorRow>().Any(x => x.SessionState != SessionStateEnum.Deleted));
            DuplicateRowsCommand = new CommandDelegate(DuplicateRows, () => CanEditSelectedTable() && SelectedRows.Cast<TableEditorRow>().Any(x => x.SessionState != SessionStateEnum.Deleted));
            EditSchemaCommand = new CommandDelegate(EditSchema, CanEditSelectedTable);
            AddCustomTableCommand = new CommandDelegate(AddCustomTable, IsDatabaseWritable);
            DropTableCommand = new CommandDelegate(DropTable, CanEditSelectedTable);
            ImportTableCommand = new CommandDelegate(ImportTable, IsDatabaseWritable);
            ExportTableCommand = new CommandDelegate(ExportTable, () => SelectedTable?.DatabaseTable != null);
        }

        #region Properties

        public TableEditorTableRegistry TableRegistry => _tableRegistry;

        /// <summary>
        /// Every table, including the ones deleted in this session.
        /// </summary>
        public ObservableList<TableEditorTable> Tables => _tableRegistry.Tables;

        /// <summary>
        /// The tables the table list shows: hidden are the ones not matching the filter and, when
        /// chosen in the menu, the empty ones.
        /// </summary>
        public ICollectionView VisibleTables => _visibleTables;

        public TableEditorTable SelectedTable
        {
            get => _selectedTable;
            set
            {
                if (ReferenceEquals(_selectedTable, value))
                {
                    return;
                }

                SetProperty(ref _selectedTable, value);
                SelectedRows.Clear();
                SelectedRow = null;
            }
        }

        public TableEditorRow SelectedRow
        {
            get => _selectedRow;
            set
            {
                if (ReferenceEquals(_selectedRow, value))
                {
                    return;
                }

                SetProperty(ref _selectedRow, value);
                if (!IsReadOnly)
                {
                    // The references panel follows the selected row of the main editor.
                    var referenceTracking = DependencyManager.Find<TableReferenceTrackingViewModel>();
                    if (value?.DatabaseRow != null && value.DatabaseRow.AddedToTable)
                    {
                        referenceTracking?.BuildReferencesForRow(value.DatabaseRow);
                    }
                    else
                    {
                        referenceTracking?.ClearView();
                    }
                }
            }
        }

        /// <summary>
        /// The rows selected in the grid (kept in step by the view).
        /// </summary>
        public IList SelectedRows => _selectedRows;

        /// <summary>
        /// The compare window shows its tables read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => SetProperty(ref _isReadOnly, value);
        }

        public Action FocusSelectedTable { get; set; }

        public Action FocusSelectedRow { get; set; }

        public Action<string> FocusSelectedCell { get; set; }

        public Action AutoFitColumns { get; set; }

        #endregion

        #region Commands

        public ICommand AddRowCommand { get; }

        public IAsyncCommand<object> DeleteRowsCommand { get; }

        public ICommand DuplicateRowsCommand { get; }

        public ICommand EditSchemaCommand { get; }

        public ICommand AddCustomTableCommand { get; }

        public ICommand DropTableCommand { get; }

        public ICommand ImportTableCommand { get; }

        public ICommand ExportTableCommand { get; }

        #endregion

        #region Selection

        public void SetSelectedTable(string tableName)
        {
            var table = _tableRegistry.FindTable(tableName);
            if (table == null)
            {
                return;
            }

            // A table hidden by the filter or as empty is shown again so it can be selected.
            if (!table.IsVisible)
            {
                table.IsVisible = true;
                _visibleTables.Refresh();
            }

            SelectedTable = table;
            FocusSelectedTable?.Invoke();
        }

        public void SetSelectedRow(MsiDataRowPrimaryKey primaryKey)
        {
            var row = TableEditorTableRegistry.FindRow(_selectedTable, primaryKey);
            if (row == null)
            {
                return;
            }

            SelectedRows.Clear();
            SelectedRows.Add(row);
            SelectedRow = row;
            FocusSelectedRow?.Invoke();
        }

        public void SelectFirstTable()
        {
            SelectedTable = _visibleTables.Cast<TableEditorTable>().FirstOrDefault();
        }

        public void SelectFirstRow()
        {
            SelectedRow = _selectedTable?.ActiveRows.FirstOrDefault();
        }

        /// <summary>
        /// Makes bound converters evaluate again (e.g. the cell colors after an ICE validation).
        /// </summary>
        public void RefreshSelectionBindings()
        {
            _selectedTable?.Rows.Refresh();
            OnPropertyChanged(nameof(SelectedTable));
            OnPropertyChanged(nameof(SelectedRow));
        }

        #endregion

        #region Filter and sorting

        /// <summary>
        /// Shows only the tables whose name contains the text (any case); empty shows all.
        /// </summary>
        public void ApplyFilter(string filterText)
        {
            _filterText = filterText;
            UpdateTableVisibility();
        }

        public void HideEmptyTables(bool hideEmptyTables)
        {
            _hideEmptyTables = hideEmptyTables;
            UpdateTableVisibility();
        }

        public void SortAsc(string columnName)
        {
            if (_selectedTable != null && _selectedTable.HasColumn(columnName))
            {
                ResetSortDirections();
                _selectedTable.Rows.SortAsc(_selectedTable.GetColumn(columnName));
            }
        }

        public void SortDesc(string columnName)
        {
            if (_selectedTable != null && _selectedTable.HasColumn(columnName))
            {
                ResetSortDirections();
                _selectedTable.Rows.SortDesc(_selectedTable.GetColumn(columnName));
            }
        }

        private void ResetSortDirections()
        {
            foreach (var column in _selectedTable.Columns)
            {
                column.SortDirection = SortDirection.None;
            }
        }

        private void UpdateTableVisibility()
        {
            foreach (var table in Tables)
            {
                var matchesFilter = _filterText.IsEmpty() || table.TableName.Contains(_filterText, StringComparison.OrdinalIgnoreCase);
                var isEmpty = table.ActiveRowsCount == 0 && table.SessionState != SessionStateEnum.Deleted;
                table.IsVisible = matchesFilter && !(_hideEmptyTables && isEmpty);
            }

            _visibleTables.Refresh();
        }

        #endregion

        #region Table and row actions

        private bool IsDatabaseWritable()
        {
            return !IsReadOnly && _tableRegistry.Database?.IsOpened == true;
        }

        private bool CanEditSelectedTable()
        {
            var databaseTable = _selectedTable?.DatabaseTable;
            return IsDatabaseWritable() && databaseTable != null && _selectedTable.SessionState != SessionStateEnum.Deleted &&
                   ("_Streams".Equals(databaseTable.TableName) || "_Storages".Equals(databaseTable.TableName) || !databaseTable.IsSystemTable);
        }

        private void AddRow()
        {
            var viewModel = new AddRowViewModel(_selectedTable.DatabaseTable);
            WindowManager.CreateWindow<AddRowWindow>(viewModel, true);
            viewModel.ShowModalWindow();

            if (viewModel.AddedRow != null)
            {
                SetSelectedRow(viewModel.AddedRow.PrimaryKey);
            }
        }

        /// <summary>
        /// Deletes the selected rows together with the rows that reference them, as confirmed in
        /// the cascade window.
        /// </summary>
        private async Task DeleteRows()
        {
            var rowsToDelete = SelectedRows.Cast<TableEditorRow>()
                .Where(x => x.SessionState != SessionStateEnum.Deleted)
                .Select(x => x.DatabaseRow)
                .Where(x => x != null && x.AddedToTable)
                .ToList();

            await DependencyManager.Find<CascadeActionViewModel>().CascadeDeleteRows(rowsToDelete);
        }

        /// <summary>
        /// Adds copies of the selected rows. The copies get unique keys: with one key column the key
        /// gets a suffix; with several the user picks the key column the suffix is appended to.
        /// </summary>
        private void DuplicateRows()
        {
            var databaseTable = _selectedTable.DatabaseTable;
            var sourceRows = SelectedRows.Cast<TableEditorRow>()
                .Where(x => x.SessionState != SessionStateEnum.Deleted && x.DatabaseRow != null)
                .Select(x => x.DatabaseRow)
                .ToList();

            var settings = new AddRowSettings { KeyGenerationMode = KeyGenerationMode.AddUniqueSuffix };
            var primaryKeyColumns = databaseTable.GetPrimaryKeyColumns();
            if (primaryKeyColumns.Count > 1)
            {
                var window = new PKAppendSelectionWindow();
                var viewModel = (PKAppendSelectionViewModel)window.DataContext;
                viewModel.Model.PKColumns.AddRange(primaryKeyColumns.Select(x => x.ColumnName));
                window.Owner = WindowManager.GetMainWindow();
                window.ShowDialog();

                if (!viewModel.Model.Confirm)
                {
                    return;
                }

                settings.PkColumnToAppend = viewModel.Model.SelectedValue;
                settings.KeyGenerationMode = KeyGenerationMode.OnlyAppendIfPkHasMultipleColumns;
            }

            var copies = sourceRows.Select(sourceRow =>
            {
                var copy = databaseTable.CreateRow();
                foreach (var column in databaseTable.Columns)
                {
                    copy[column.ColumnName].Value = sourceRow[column.ColumnName].Value;
                }

                return copy;
            }).ToList();

            databaseTable.AddRows(copies, settings);
        }

        private void EditSchema()
        {
            var viewModel = new EditTableSchemaViewModel(_selectedTable.DatabaseTable);
            WindowManager.CreateWindow<EditSchemaWindow>(viewModel, true);
            viewModel.ShowModalWindow();
        }

        private void AddCustomTable()
        {
            var viewModel = new AddCustomTableViewModel();
            WindowManager.CreateWindow<EditSchemaWindow>(viewModel, true);
            viewModel.ShowModalWindow();
        }

        private void DropTable()
        {
            var databaseTable = _selectedTable.DatabaseTable;
            _tableRegistry.Database.DeleteTable(databaseTable);
            DependencyManager.Find<ApplicationEventManager>().PublishEvent(new Events.TableDroppedEvent(databaseTable));
        }

        /// <summary>
        /// Imports a table from an .idt file (the table name is the file name); an existing table of
        /// that name is replaced.
        /// </summary>
        private void ImportTable()
        {
            var idtFile = WindowManager.OpenFileDialog(".idt", "Table files (*.idt)|*.idt");
            if (idtFile.IsEmpty())
            {
                return;
            }

            var tableName = Path.GetFileNameWithoutExtension(idtFile);
            _tableRegistry.Database.ImportTable(idtFile, tableName);

            var importedTable = _tableRegistry.Database.FindTable(tableName);
            if (importedTable != null)
            {
                DependencyManager.Find<ApplicationEventManager>().PublishEvent(new Events.TableImportedEvent(importedTable));
                SetSelectedTable(tableName);
            }
        }

        private void ExportTable()
        {
            var exportFile = WindowManager.SaveFileDialog(".idt", "Table files (*.idt)|*.idt");
            if (exportFile.IsNotEmpty())
            {
                _tableRegistry.Database.ExportTable(_selectedTable.TableName, exportFile);
            }
        }

        /// <summary>
        /// The columns (or the name) of a table changed: the table is shown again with its new
        /// schema and stays selected.
        /// </summary>
        public void OnTableSchemaChanged(string previousTableName, MsiDataTable databaseTable)
        {
            new Action(() =>
            {
                var wasSelected = _selectedTable?.TableName == previousTableName;
                var previous = _tableRegistry.FindTable(previousTableName);
                if (previous != null)
                {
                    _tableRegistry.Tables.Remove(previous);
                }

                // A renamed table is already listed under its new name (added to the database).
                _tableRegistry.Tables.Remove(_tableRegistry.FindTable(databaseTable.TableName));
                _tableRegistry.OnTableSchemaChanged(databaseTable);
                _tableRegistry.SortTables();
                UpdateTableVisibility();
                if (wasSelected)
                {
                    SetSelectedTable(databaseTable.TableName);
                }
            }).RunOnUIThread();
        }

        #endregion

        #region Events

        [EventListener(Event = typeof(DatabaseOpenedEvent), Priority = int.MinValue + 2)]
        private void OnDatabaseOpened(DatabaseOpenedEvent appEvent)
        {
            ReloadTables();
            appEvent.ProgressCallback?.AddProcessed();
        }

        [EventListener(Event = typeof(DatabaseRefreshedEvent), Priority = int.MinValue + 2)]
        [EventListener(Event = typeof(DatabaseCleanedEvent), Priority = int.MinValue + 2)]
        [EventListener(Event = typeof(TransformAppliedEvent), Priority = int.MinValue + 2)]
        [EventListener(Event = typeof(TransformRemovedEvent), Priority = int.MinValue + 2)]
        [EventListener(Event = typeof(MergeModuleAppliedEvent), Priority = int.MinValue + 2)]
        [EventListener(Event = typeof(TemplateAppliedEvent), Priority = int.MinValue + 2)]
        private void OnDatabaseReloaded()
        {
            ReloadTables();
        }

        [EventListener(Event = typeof(DatabaseClosedEvent))]
        private void OnDatabaseClosed()
        {
            new Action(() =>
            {
                SelectedTable = null;
                _tableRegistry.Clear();
            }).RunOnUIThread();
        }

        [EventListener(Event = typeof(DatabaseSavedEvent))]
        private void OnDatabaseSaved()
        {
            new Action(() =>
            {
                _tableRegistry.NormalizeTables();
                RefreshSelectionBindings();
            }).RunOnUIThread();
        }

        [EventListener(Event = typeof(TableAddedEvent))]
        private void OnTableAdded(TableAddedEvent appEvent)
        {
            new Action(() =>
            {
                _tableRegistry.OnTableAdded(appEvent.Table);
                _tableRegistry.SortTables();
                UpdateTableVisibility();
            }).RunOnUIThread();
        }

        [EventListener(Event = typeof(Events.TableImportedEvent))]
        private void OnTableImported(Events.TableImportedEvent appEvent)
        {
            new Action(() =>
            {
                // An imported table replaces one of the same name: shown again from the database.
                var existing = _tableRegistry.FindTable(appEvent.Table.TableName);
                if (existing != null)
                {
                    _tableRegistry.Tables.Remove(existing);
                }

                _tableRegistry.OnTableAdded(appEvent.Table);
                _tableRegistry.SortTables();
                UpdateTableVisibility();
            }).RunOnUIThread();
        }

        [EventListener(Event = typeof(Events.TableDroppedEvent))]
        private void OnTableDropped(Events.TableDroppedEvent appEvent)
        {
            new Action(() =>
            {
                var wasSelected = _selectedTable?.TableName == appEvent.Table.TableName;
                _tableRegistry.OnTableDropped(appEvent.Table);
                if (wasSelected && _tableRegistry.FindTable(appEvent.Table.TableName) == null)
                {
                    SelectFirstTable();
                }
            }).RunOnUIThread();
        }

        [EventListener(Event = typeof(TableModifiedEvent))]
        private void OnTableModified(TableModifiedEvent appEvent)
        {
            new Action(() => _tableRegistry.OnTableModified(appEvent.Table)).RunOnUIThread();
        }

        [EventListener(Event = typeof(RowsAddedEvent))]
        private void OnRowsAdded(RowsAddedEvent appEvent)
        {
            new Action(() => _tableRegistry.OnRowsAdded(appEvent.AddedRows)).RunOnUIThread();
        }

        [EventListener(Event = typeof(RowsDeletedEvent))]
        private void OnRowsDeleted(RowsDeletedEvent appEvent)
        {
            new Action(() => _tableRegistry.OnRowsDeleted(appEvent.DeletedRows)).RunOnUIThread();
        }

        [EventListener(Event = typeof(RowModifiedEvent))]
        private void OnRowModified(RowModifiedEvent appEvent)
        {
            new Action(() => _tableRegistry.OnRowModified(appEvent.DataObject)).RunOnUIThread();
        }

        [EventListener(Event = typeof(PrimaryKeyModifiedEvent))]
        private void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
        {
            new Action(() =>
            {
                var reselect = _selectedRow?.DatabaseRow == appEvent.DeletedRow;
                _tableRegistry.OnPrimaryKeyModified(appEvent.AddedRow, appEvent.DeletedRow);
                if (reselect && _selectedTable?.TableName == appEvent.AddedRow.Table.TableName)
                {
                    SetSelectedRow(appEvent.AddedRow.PrimaryKey);
                }
            }).RunOnUIThread();
        }

        /// <summary>
        /// Rows changed in bulk by an editor (e.g. dragging files between components): the rows are
        /// shown again from the database.
        /// </summary>
        [EventListener(Event = typeof(BulkCellUpdateEvent))]
        private void OnBulkCellUpdate(BulkCellUpdateEvent appEvent)
        {
            new Action(() =>
            {
                foreach (var tableName in appEvent.ModifiedCells.Select(x => x.TableName).Distinct())
                {
                    var databaseTable = _tableRegistry.Database?.FindTable(tableName);
                    if (databaseTable != null)
                    {
                        _tableRegistry.OnTableModified(databaseTable);
                    }
                }
            }).RunOnUIThread();
        }

        /// <summary>
        /// Reads all tables again and keeps the selected table and row where they still exist.
        /// </summary>
        private void ReloadTables()
        {
            new Action(() =>
            {
                var selectedTableName = _selectedTable?.TableName;
                var selectedRowKey = _selectedRow?.PrimaryKey;

                SelectedTable = null;
                _tableRegistry.InitFromDatabase();
                _tableRegistry.SortTables();
                UpdateTableVisibility();

                if (selectedTableName != null && _tableRegistry.FindTable(selectedTableName) != null)
                {
                    SetSelectedTable(selectedTableName);
                    if (selectedRowKey != null)
                    {
                        SetSelectedRow(selectedRowKey);
                    }
                }
                else
                {
                    SelectFirstTable();
                }

                AutoFitColumns?.Invoke();
            }).RunOnUIThread();
        }

        #endregion
    }
}
