/*
 * Lets a window edit a table's columns in memory and only touch the real table when CommitChanges
 * runs. Each command changes the EditSchemaModel's column list and also records the change in one
 * of three logs: added, deleted or moved columns. CommitChanges replays those logs against the
 * underlying table. The commands keep primary keys as a leading run of the column list, so PkCount
 * both reads and sets how many leading columns are keys. A subclass must assign MainModel before
 * any command, PkCount or Columns is used, and must supply AvailableTypes and the Confirm and
 * Cancel commands.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Exceptions;
using SelraTix.Models;
using SelraTix.Presentation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;


namespace SelraTix.ViewModels {

    public abstract class AbstractEditTableSchemaViewModel : WindowViewModel {

        /// <summary>
        /// Columns created during this session; CommitChanges adds them to the underlying table.
        /// </summary>
        private readonly IList<EditSchemaColumnModel> _addedColumns = new List<EditSchemaColumnModel>();
        /// <summary>
        /// Only columns that already exist in the underlying table land here, so CommitChanges
        /// drops them by name.
        /// </summary>
        private readonly IList<EditSchemaColumnModel> _deletedColumns = new List<EditSchemaColumnModel>();
        /// <summary>
        /// Maps a moved column to the index it was last moved to. MoveUp and MoveDown call Add with
        /// the same key each time a column moves again.
        /// </summary>
        private readonly IDictionary<EditSchemaColumnModel, int> _movedColumns = new SafeKeyAccessDictionary<EditSchemaColumnModel, int>();
        private EditSchemaModel _mainModel;
        private EditSchemaColumnModel _selectedColumn;

        /// <summary>
        /// Each command besides NewColumnCommand gets a CanExecute predicate. ConfirmCommand and
        /// CancelCommand are left for the subclass to assign.
        /// </summary>
        public AbstractEditTableSchemaViewModel() {
            NewColumnCommand = new CommandDelegate(AddNewColumn);
            RemoveColumnCommand = new CommandDelegate(RemoveColumn, CanRemoveColumn);
            IncrementPkCountCommand = new CommandDelegate(IncrementPkCount, CanIncrementPkCount);
            DecrementPkCountCommand = new CommandDelegate(DecrementPkCount, CanDecrementPkCount);
            MoveUpCommand = new CommandDelegate(MoveUp, CanMoveUp);
            MoveDownCommand = new CommandDelegate(MoveDown, CanMoveDown);
        }

        public ICommand NewColumnCommand { get; protected set; }
        public ICommand RemoveColumnCommand { get; protected set; }
        public ICommand IncrementPkCountCommand { get; protected set; }
        public ICommand DecrementPkCountCommand { get; protected set; }
        public ICommand MoveUpCommand { get; protected set; }
        public ICommand MoveDownCommand { get; protected set; }
        public ICommand ConfirmCommand { get; protected set; }
        public ICommand CancelCommand { get; protected set; }

        /// <summary>
        /// The setter of SelectedColumn raises a change for this property, so the offered types can
        /// depend on which column is selected.
        /// </summary>
        public abstract List<string> AvailableTypes { get; }


        public EditSchemaColumnModel SelectedColumn {
            get {
                return _selectedColumn;
            }
            // The setter has no equality check, so both notifications fire even when the same
            // column is assigned again.
            set {
                _selectedColumn = value;
                OnPropertyChanged("SelectedColumn");
                OnPropertyChanged("AvailableTypes");

            }
        }

        /// <summary>
        /// The setter raises no notification; subclasses assign it once while constructing, before
        /// anything reads Columns or PkCount.
        /// </summary>
        public EditSchemaModel MainModel {
            get {
                return _mainModel;
            }

            protected set {
                _mainModel = value;
            }
        }

        /// <summary>
        /// PkCountValidator runs on each assignment and rejects a key count under which two
        /// existing rows would share the same key.
        /// </summary>
        [PropertyValidator("PkCount", Validator = typeof(PkCountValidator), Error = "Updating primary key count results in duplicate rows.")]
        public int PkCount {
            get {
                // Counts every column flagged as a key, wherever it sits in the list.
                var primaryKeyCount = _mainModel.Columns.Where(x => x.IsPrimaryKey).ToList().Count;

                return primaryKeyCount > 0 ? primaryKeyCount : 0;
            }
            set {
                // Marks the first value columns as keys and clears the rest. With 4 columns and
                // value 2, columns 1 and 2 become keys and 3 and 4 do not. A value of 0 or less
                // clears every key, and a value above the column count marks all of them.
                var index = 1;

                foreach (var column in _mainModel.Columns) {
                    if (value >= index) {
                        column.IsPrimaryKey = true;
                    }
                    else {
                        column.IsPrimaryKey = false;
                    }

                    index++;
                }

                // Validation comes after the flags are applied, so the validator sees the new key
                // set.
                ValidateProperty("PkCount");
                OnPropertyChanged("PkCount");
            }
        }

        /// <summary>
        /// Returns the model's own list, so edits made through it change MainModel directly.
        /// </summary>
        public ObservableList<EditSchemaColumnModel> Columns {
            get {
                return _mainModel.Columns;
            }
        }

        /// <summary>
        /// Requires a selected column. Columns are validated one by one only when the view model,
        /// main model and selected column have no errors. The loop stops at the first column with
        /// errors and selects it so the view shows that column.
        /// </summary>
        public void ValidateFull() {
            Validate();
            MainModel.Validate();
            _selectedColumn.Validate();

            if (!HasErrors && !MainModel.HasErrors && !_selectedColumn.HasErrors) {
                foreach (var column in _mainModel.Columns) {
                    column.Validate();

                    if (column.HasErrors) {
                        SelectedColumn = column;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The new column is appended at the end and selected. PkCount is announced again so
        /// controls whose CanExecute depends on the column count refresh.
        /// </summary>
        protected void AddNewColumn() {
            var newColumn = CerateDefaultColumnModel();
           
            _mainModel.Columns.Add(newColumn);
            _addedColumns.Add(newColumn);
            SelectedColumn = newColumn;
            OnPropertyChanged("PkCount");
        }

        protected void RemoveColumn() {
            // A column that was added and then removed in the same session disappears from every
            // log and so never reaches the table.
            _addedColumns.Remove(_selectedColumn);
            _movedColumns.Remove(_selectedColumn);
            if (MainModel.UnderlyingTable.Columns.Contains(_selectedColumn.UnderlyingColumn)) {
                _deletedColumns.Add(_selectedColumn);
            }

            // Remembers how many keys there were, clears every flag, and after the removal
            // re-marks that many leading columns, clamped to the new column count. With 3 columns
            // that are all keys, removing one leaves 2 columns and both become keys. With 4
            // columns and 2 keys, removing the first key promotes the old third column, so there
            // are still 2 keys.
            var previousPkCount = PkCount;
            foreach (var column in _mainModel.Columns) {
                column.IsPrimaryKey = false;
            }

            RemoveColumnAndReselect(_selectedColumn);
            previousPkCount = previousPkCount > _mainModel.Columns.Count ? _mainModel.Columns.Count : previousPkCount;

            for (var i = 0; i < previousPkCount; i++) {
                _mainModel.Columns[i].IsPrimaryKey = true;
            }

            OnPropertyChanged("PkCount");
        }

        /// <summary>
        /// At least one column must remain after a removal.
        /// </summary>
        protected bool CanRemoveColumn() {
            return _selectedColumn != null && _mainModel.Columns.Count > 1;
        }

        /// <summary>
        /// Builds the model over a fresh column created by the underlying table and gives it a name
        /// no existing column uses.
        /// </summary>
        protected virtual EditSchemaColumnModel CerateDefaultColumnModel() {
            return new EditSchemaColumnModel(_mainModel, _mainModel.UnderlyingTable.CreateColumn()) {
                ColumnName = GenerateNewColumnName()
            };
        }

        /// <summary>
        /// Tries NewColumn, then NewColumn1, NewColumn2 and so on. If NewColumn and NewColumn1
        /// exist, the result is NewColumn2. Names are compared with string equality, so the check
        /// is case-sensitive.
        /// </summary>
        protected string GenerateNewColumnName() {
            var result = "NewColumn";
            var number = 1;

            while (_mainModel.Columns.Select(x => x.ColumnName).Contains(result)) {
                result = "NewColumn" + number.ToString();
                number++;
            }

            return result;
        }

        /// <summary>
        /// Relies on CanMoveUp having ensured the index is above 0.
        /// </summary>
        protected virtual void MoveUp() {
            var selectedColumnIndex = _mainModel.Columns.IndexOf(_selectedColumn);
            var previousModel = _mainModel.Columns.ElementAt(selectedColumnIndex - 1);

            // If a non-key column moves above a key, the two flags swap so the keys stay a leading
            // run of the same length. With A as a key and B not, moving B up makes B the key and A
            // not.
            if (previousModel.IsPrimaryKey && !_selectedColumn.IsPrimaryKey) {
                previousModel.IsPrimaryKey = false;
                _selectedColumn.IsPrimaryKey = true;
            }

            _mainModel.Columns.Move(selectedColumnIndex, selectedColumnIndex - 1);
            // The logged index is the column's new position in the edited list.
            _movedColumns.Add(_selectedColumn, selectedColumnIndex - 1);
        }

        protected virtual bool CanMoveUp() {
            return SelectedColumn != null && _mainModel.Columns.IndexOf(SelectedColumn) > 0;
        }

        /// <summary>
        /// Mirror of MoveUp; relies on CanMoveDown having ensured a next column exists.
        /// </summary>
        protected virtual void MoveDown() {
            var selectedColumnIndex = _mainModel.Columns.IndexOf(_selectedColumn);
            var nextModel = _mainModel.Columns.ElementAt(selectedColumnIndex + 1);

            // If a key column moves below a non-key column, the two flags swap, so the key
            // position stays filled and the run keeps its length.
            if (_selectedColumn.IsPrimaryKey && !nextModel.IsPrimaryKey) {
                nextModel.IsPrimaryKey = true;
                _selectedColumn.IsPrimaryKey = false;
            }

            _mainModel.Columns.Move(selectedColumnIndex, selectedColumnIndex + 1);
            _movedColumns.Add(_selectedColumn, selectedColumnIndex + 1);
        }

        protected virtual bool CanMoveDown() {
            return SelectedColumn != null && _mainModel.Columns.IndexOf(SelectedColumn) < _mainModel.Columns.Count - 1;
        }

        /// <summary>
        /// Commits the model and every column first, then drops deleted columns, then adds new
        /// ones, then applies moves. Moves run last, when the table holds its final set of columns,
        /// and each is looked up by the edited column's name.
        /// </summary>
        protected void CommitChanges() {
            MainModel.CommitChanges();
            MainModel.Columns.ForEach(x => x.CommitChanges());

            foreach (var deletedColumn in _deletedColumns) {
                MainModel.UnderlyingTable.DropColumn(deletedColumn.UnderlyingColumn.ColumnName);
            }

            foreach (var newColumn in _addedColumns) {
                MainModel.UnderlyingTable.AddColumn(newColumn.UnderlyingColumn);
            }

            foreach (var kvp in _movedColumns) {
                MainModel.UnderlyingTable.MoveColumn(kvp.Key.ColumnName, kvp.Value);
            }
        }

        /// <summary>
        /// Selects the column that took over the removed slot, or the one before it if the last
        /// column was removed, or nothing if the list is empty. Removing index 2 of 3 leaves 2
        /// columns, so index 1 is selected.
        /// </summary>
        private void RemoveColumnAndReselect(EditSchemaColumnModel modelToRemove) {
            var index = _mainModel.Columns.IndexOf(modelToRemove);
            _mainModel.Columns.Remove(modelToRemove);

            if (_mainModel.Columns.Count > 0) {
                if (_mainModel.Columns.Count > index) {
                    SelectedColumn = _mainModel.Columns.ElementAt(index);
                }
                else {
                    SelectedColumn = _mainModel.Columns.ElementAt(index - 1);
                }
            }
            else {
                SelectedColumn = null;
            }
        }

        private void IncrementPkCount() {
            PkCount++;
        }

        /// <summary>
        /// A key count can rise only while some column is still not a key.
        /// </summary>
        private bool CanIncrementPkCount() {
            return PkCount < _mainModel.Columns.Count;
        }

        private void DecrementPkCount() {
            PkCount--;
        }

        private bool CanDecrementPkCount() {
            return _mainModel.Columns.Count > 0 && PkCount > 0;
        }

        /// <summary>
        /// Builds one key per table row from the values of the first n key columns, where n is the
        /// proposed count, read as strings. The count is rejected if fewer distinct keys than rows
        /// result, which means two rows collide. A table with no rows always passes.
        /// </summary>
        private class PkCountValidator : IPropertyValidator {

            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate) {
                var instance = (AbstractEditTableSchemaViewModel)sender;
                var pkColumns = instance.MainModel.Columns.Where(x => x.IsPrimaryKey).ToList().Take((int)objectToValidate);
                var primaryKeysList = new List<MsiDataRowPrimaryKey>();
                var rows = instance.MainModel.UnderlyingTable.Rows;

                foreach (MsiDataRow row in rows) {
                    primaryKeysList.Add(new MsiDataRowPrimaryKey(from x in pkColumns select row[x.ColumnName].ValueAsString()));
                }

                if (primaryKeysList.Distinct().Count() < rows.Count()) {
                    return false;
                }

                return true;
            }
        }

    }
}
