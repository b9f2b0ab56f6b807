using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database.Config;
using SelraTix.Database.Events;
using SelraTix.Database.Exceptions;
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Database
{
    /// <summary>
    /// A table held in memory. While the table is in the database (AddedToDatabase), added,
    /// deleted and re-keyed rows are written to it through the table's view and announced as
    /// events; before that, rows only live here and are written when MsiDatabase.AddTable creates
    /// the table.
    /// </summary>
    public class MsiDataTable
    {
        private readonly MsiDatabase _database;
        private readonly List<MsiDataColumn> _columns = new List<MsiDataColumn>();
        private readonly List<MsiForeignKey> _foreignKeys = new List<MsiForeignKey>();
        private readonly MsiDataRowList _rows;
        private List<MsiDataColumn> _primaryKeyColumns;
        private string _tableName;
        private View _view;

        internal MsiDataTable(MsiDatabase database)
        {
            _database = database;
            _rows = new MsiDataRowList(this);
        }

        /// <summary>
        /// The schema of a table read from the database; read-only columns come from the
        /// predefined table of the same name.
        /// </summary>
        internal MsiDataTable(MsiDatabase database, TableInfo tableInfo)
            : this(database)
        {
            _tableName = tableInfo.Name;
            IList<string> primaryKeys = tableInfo.PrimaryKeys;
            bool isReadOnly = PredefinedTableConfig.Default.GetPredefinedTable(tableInfo.Name)?.IsReadOnly == true;

            foreach (ColumnInfo columnInfo in tableInfo.Columns)
            {
                MsiDataColumn column = CreateColumn();
                column.ColumnName = columnInfo.Name;
                column.DataType = columnInfo.Type;
                column.Size = columnInfo.Size;
                column.IsRequired = columnInfo.IsRequired;
                column.IsLocalizable = columnInfo.IsLocalizable;
                column.IsPrimaryKey = primaryKeys.Contains(columnInfo.Name);
                column.IsReadOnly = isReadOnly;
                AddColumn(column);
            }
        }

        internal MsiDataTable(MsiDatabase database, PredefinedTable predefinedTable)
            : this(database)
        {
            _tableName = predefinedTable.TableName;

            foreach (PredefinedColumn predefinedColumn in predefinedTable.PredefinedColumns)
            {
                MsiDataColumn column = CreateColumn();
                column.ColumnName = predefinedColumn.ColumnName;
                column.DataType = Type.GetType(predefinedColumn.Type);
                column.Size = predefinedColumn.Size;
                column.IsRequired = predefinedColumn.IsRequired;
                column.IsLocalizable = predefinedColumn.IsLocalizable;
                column.IsTemporary = predefinedColumn.IsTemporary;
                column.IsPrimaryKey = predefinedColumn.IsPrimaryKey;
                column.IsReadOnly = predefinedTable.IsReadOnly;
                AddColumn(column);
            }
        }

        /// <summary>
        /// Copies the schema and the rows; the copy is not in the database.
        /// </summary>
        internal MsiDataTable(MsiDatabase database, MsiDataTable createFromTable)
            : this(database)
        {
            _tableName = createFromTable.TableName;

            foreach (MsiDataColumn sourceColumn in createFromTable.Columns)
            {
                MsiDataColumn column = CreateColumn();
                column.ColumnName = sourceColumn.ColumnName;
                column.DataType = sourceColumn.DataType;
                column.Size = sourceColumn.Size;
                column.IsRequired = sourceColumn.IsRequired;
                column.IsLocalizable = sourceColumn.IsLocalizable;
                column.IsTemporary = sourceColumn.IsTemporary;
                column.IsPrimaryKey = sourceColumn.IsPrimaryKey;
                column.IsReadOnly = sourceColumn.IsReadOnly;
                AddColumn(column);
            }

            foreach (MsiDataRow sourceRow in createFromTable.Rows)
            {
                MsiDataRow row = CreateRow();

                foreach (MsiDataColumn column in _columns)
                {
                    object value = sourceRow[column.ColumnName].Value;

                    if (value != null)
                    {
                        row[column.ColumnName].Value = value;
                        // Stream cells copy the data when set, so the stream read here is closed.
                        (value as Stream)?.Close();
                    }
                }

                _rows.Add(row);
            }
        }

        public string TableName
        {
            get => _tableName;
            set
            {
                ValidateTableAdded();
                _tableName = value;
            }
        }

        public MsiDatabase Database => _database;

        public IReadOnlyList<MsiDataColumn> Columns => _columns.AsReadOnly();

        /// <summary>
        /// A copy of the rows in load order, so rows can be added or deleted while iterating it.
        /// </summary>
        public IReadOnlyList<MsiDataRow> Rows => _rows.Values.ToList();

        public IList<MsiForeignKey> ForeignKeys => _foreignKeys;

        /// <summary>
        /// True only when the database lists this very instance under the table's name.
        /// </summary>
        public bool AddedToDatabase => ReferenceEquals(_database.FindTable(_tableName), this);

        public bool IsSystemTable => MsiDatabaseConstants.SystemTables.Contains(TableName);

        internal MsiDataRowList RowsInternal => _rows;

        internal View View => _view;

        /// <summary>
        /// Keeps a view on the table open for a series of writes until CloseView; a view already
        /// open is kept.
        /// </summary>
        public void OpenView()
        {
            if (_view == null)
            {
                _view = _database.OpenView(_tableName);
            }
        }

        public void CloseView()
        {
            _view?.Close();
            _view = null;
        }

        public FindRowsQuery FindRows()
        {
            return new FindRowsQuery(_rows);
        }

        public MsiDataRow CreateRow()
        {
            return new MsiDataRow(this);
        }

        public MsiDataColumn CreateColumn()
        {
            return new MsiDataColumn(this);
        }

        public void AddColumn(MsiDataColumn column)
        {
            ValidateTableAdded();
            _columns.Add(column);
            ResetPrimaryKeys();
        }

        public void DropColumn(string columnName)
        {
            ValidateTableAdded();
            _columns.Remove(GetColumn(columnName));
            ResetPrimaryKeys();
        }

        /// <summary>
        /// Moves the column to the zero-based position given.
        /// </summary>
        public void MoveColumn(string columnName, int index)
        {
            ValidateTableAdded();
            MsiDataColumn column = GetColumn(columnName);
            _columns.Remove(column);
            _columns.Insert(Math.Min(index, _columns.Count), column);
        }

        /// <summary>
        /// A copy of the schema and rows that is not in the database (MsiDatabase.CopyTable).
        /// </summary>
        public MsiDataTable Copy()
        {
            return _database.CopyTable(this);
        }

        public MsiDataColumn GetColumn(string columnName)
        {
            return _columns.FirstOrDefault(x => x.ColumnName == columnName);
        }

        public bool HasColumn(string columnName)
        {
            return GetColumn(columnName) != null;
        }

        public IList<MsiDataColumn> GetPrimaryKeyColumns()
        {
            if (_primaryKeyColumns == null)
            {
                _primaryKeyColumns = _columns.Where(x => x.IsPrimaryKey).ToList();
            }

            return _primaryKeyColumns.ToList();
        }

        public void RebuildIndexes()
        {
            _rows.RebuildIndexes();
        }

        public void AddRow(MsiDataRow row, AddRowSettings settings = null)
        {
            AddRows(row.ToSingletonList(), settings);
        }

        /// <summary>
        /// Rows go in one by one: the key is generated as the settings ask, checked against the
        /// rows already in the table (those added earlier in the same call included), written to
        /// the database when the table is there, and then listed.
        /// </summary>
        public void AddRows(IEnumerable<MsiDataRow> rows, AddRowSettings settings = null)
        {
            List<MsiDataRow> addedRows = rows.ToList();
            bool closeView = AddedToDatabase && _view == null;

            try
            {
                if (closeView)
                {
                    OpenView();
                }

                foreach (MsiDataRow row in addedRows)
                {
                    GenerateKey(row, settings);
                    ValidatePrimaryKey(row);

                    if (AddedToDatabase)
                    {
                        using (Record record = _database.CreateRecord(row))
                        {
                            _view.Insert(record);
                        }

                        _database.DatabaseModified();
                    }

                    _rows.Add(row);
                }
            }
            finally
            {
                if (closeView)
                {
                    CloseView();
                }
            }

            OnRowsAdded(addedRows);
        }

        public void DeleteRow(MsiDataRow row)
        {
            DeleteRows(row.ToSingletonList());
        }

        /// <summary>
        /// Rows that are not in this table (e.g. replaced by a key change) are skipped; the
        /// callback runs after each deleted row.
        /// </summary>
        public void DeleteRows(IEnumerable<MsiDataRow> rows, Action rowDeletedCallback = null)
        {
            List<MsiDataRow> deletedRows = rows.Where(x => x.Table == this && x.AddedToTable).ToList();
            bool closeView = AddedToDatabase && _view == null;

            try
            {
                if (closeView)
                {
                    OpenView();
                }

                foreach (MsiDataRow row in deletedRows)
                {
                    if (AddedToDatabase)
                    {
                        using (Record record = _database.CreateRecord(row))
                        {
                            _view.Seek(record);
                            _view.Delete(record);
                        }

                        _database.DatabaseModified();
                    }

                    _rows.Remove(row);
                    rowDeletedCallback?.Invoke();
                }
            }
            finally
            {
                if (closeView)
                {
                    CloseView();
                }
            }

            OnRowsDeleted(deletedRows);
        }

        /// <summary>
        /// Refuses a row whose key another row of the table already has.
        /// </summary>
        public void ValidatePrimaryKey(MsiDataRow row)
        {
            MsiDataRow rowWithSameKey = _rows[row.PrimaryKey];

            if (rowWithSameKey != null && !ReferenceEquals(rowWithSameKey, row))
            {
                throw new PrimaryKeyViolatedException("Table `" + TableName + "` already has a row with primary key '" + row.PrimaryKey + "'.");
            }
        }

        /// <summary>
        /// A key change replaces the row: a new row with the new key and the other cells of the old
        /// one takes its place in the database and in memory, and PrimaryKeyModifiedEvent carries
        /// both rows.
        /// </summary>
        public virtual void UpdatePrimaryKey(MsiDataRowPrimaryKey currentKey, string updatedPKColumn, object incomingValue)
        {
            MsiDataRow rowToDelete = RowsInternal[currentKey];
            MsiDataRow newRow = CreateRow();

            foreach (MsiDataColumn column in Columns)
            {
                newRow[column.ColumnName].Value = updatedPKColumn.Equals(column.ColumnName)
                    ? incomingValue
                    : rowToDelete[column.ColumnName].Value;
            }

            ValidatePrimaryKey(newRow);

            if (AddedToDatabase)
            {
                bool closeView = View == null;

                try
                {
                    if (closeView)
                    {
                        OpenView();
                    }

                    using (Record prevRecord = Database.CreateRecord(rowToDelete))
                    {
                        View.Seek(prevRecord);
                        View.Delete(prevRecord);
                    }

                    using (Record newRecord = Database.CreateRecord(newRow))
                    {
                        View.Insert(newRecord);
                    }

                    Database.DatabaseModified();
                }
                finally
                {
                    if (closeView)
                    {
                        CloseView();
                    }
                }
            }

            RowsInternal.Remove(rowToDelete);
            RowsInternal.Add(newRow);

            if (AddedToDatabase)
            {
                DependencyManager.Find<ApplicationEventManager>()?.PublishEvent(new PrimaryKeyModifiedEvent(newRow, rowToDelete, updatedPKColumn));
            }
        }

        internal void ResetPrimaryKeys()
        {
            _primaryKeyColumns = null;
            _rows.RebuildPrimaryKeys();
        }

        protected virtual void OnRowsAdded(IEnumerable<MsiDataRow> addedRows)
        {
            if (AddedToDatabase)
            {
                DependencyManager.Find<ApplicationEventManager>()?.PublishEvent(new RowsAddedEvent(addedRows.ToList()));
            }
        }

        protected virtual void OnRowsDeleted(IEnumerable<MsiDataRow> deletedRows)
        {
            if (AddedToDatabase)
            {
                DependencyManager.Find<ApplicationEventManager>()?.PublishEvent(new RowsDeletedEvent(deletedRows.ToList()));
            }
        }

        /// <summary>
        /// Unique formats the key column's value as an identifier (plus KeySuffix) and makes it
        /// unique in the column; UniqueNoFormatting keeps a free key and only makes a taken one
        /// unique. PkColumnToAppend names the key column, by default the first key column.
        /// </summary>
        private void GenerateKey(MsiDataRow row, AddRowSettings settings)
        {
            if (settings == null || settings.KeyGenerationMode == KeyGenerationMode.AsIs)
            {
                return;
            }

            string keyColumn = settings.PkColumnToAppend ?? GetPrimaryKeyColumns().FirstOrDefault()?.ColumnName;

            if (keyColumn == null)
            {
                return;
            }

            string currentKey = row[keyColumn].ValueAsString();

            if (settings.KeyGenerationMode == KeyGenerationMode.Unique)
            {
                row[keyColumn].Value = MsiDatabaseUtils.GenerateUniqueKey(this, keyColumn, currentKey, settings.KeySuffix);
            }
            else if (_rows[row.PrimaryKey] != null)
            {
                row[keyColumn].Value = MsiDatabaseUtils.MakeUniqueKey(this, keyColumn, currentKey, settings.KeySuffix);
            }
        }

        private void ValidateTableAdded()
        {
            if (AddedToDatabase)
            {
                throw new NotSupportedException("Table Schema changes are supported only for tables that are not added to the database yet.");
            }
        }
    }
}
