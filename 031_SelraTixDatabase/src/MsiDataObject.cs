/*
 * Represents one cell, the value of one column in one row. Setting Value first converts the input
 * for short and int columns. If the row is not in a table yet, the value is stored directly.
 * Otherwise a changed value is checked against the required rule; key columns then go to the
 * table's UpdatePrimaryKey. For other columns, foreign-key indexes are rebuilt around the store
 * and, when the table is in the database, the row is written back through the table's view and a
 * RowModifiedEvent is published.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database.Converters;
using SelraTix.Database.Events;
using SelraTix.Database.Exceptions;
using Microsoft.Deployment.WindowsInstaller;
using System.Linq;

namespace SelraTix.Database
{
    public class MsiDataObject
    {
        /// <summary>
        /// Static converters are shared by every cell.
        /// </summary>
        private static readonly ObjectToShortConverter ObjToShortConverter = new ObjectToShortConverter();
        private static readonly ObjectToIntConverter ObjToIntConverter = new ObjectToIntConverter();

        private object _value;
        private MsiDataRow _row;
        private MsiDataColumn _column;
        private MsiDataTable _table;
        private MsiDatabase _database;

        /// <summary>
        /// Table and database are cached from the row once, when the cell is created.
        /// </summary>
        internal MsiDataObject(MsiDataColumn column, MsiDataRow row)
        {
            _column = column;
            _row = row;
            _table = row.Table;
            _database = row.Table.Database;
        }

        public virtual object Value
        {
            get
            {
                // Values that IsNotEmpty rejects are returned as null, giving callers one form for
                // a missing value.
                if (_value.IsNotEmpty())
                {
                    return _value;
                }
                return null;
            }
            set
            {
                var incomingValue = ConvertValue(value);
                // A cell whose row is not in a table takes the value with no required check,
                // indexing or database write.
                if (Row.AddedToTable)
                {
                    // The comparison uses the getter, so an empty stored value counts as null;
                    // setting an equal value does nothing and publishes no event.
                    if (!MsiDatabaseUtils.AreObjectsEqual(incomingValue, Value))
                    {
                        ValidateNull(incomingValue);
                        // Key changes go through the table, and this method does not assign _value
                        // on that path.
                        if (Column.IsPrimaryKey)
                        {
                            _table.UpdatePrimaryKey(Row.PrimaryKey, Column.ColumnName, incomingValue);
                        }
                        else
                        {
                            HandleRegularCellValueChange(incomingValue);
                        }
                    }
                }
                else
                {
                    _value = incomingValue;
                }
            }
        }

        public MsiDataColumn Column => _column;
        public MsiDataRow Row => _row;
        public MsiDataTable Table => _table;
        public MsiDatabase Database => _database;

        public string ValueAsString()
        {
            return Value.SafeToString();
        }

        /// <summary>
        /// Only enforced for rows already in a table.
        /// </summary>
        protected void ValidateNull(object incomingValue)
        {
            if (Column.IsRequired && incomingValue.IsEmpty() && Row.AddedToTable)
            {
                throw new ValueRequiredException(Column.Table.TableName + "." + Column.ColumnName + " column cannot be empty.");
            }
        }

        private void HandleRegularCellValueChange(object incomingValue)
        {
            // Entries built from the old value are dropped before the new value is stored and
            // indexed again.
            RemoveIndexes();

            // The old value is kept for the published event.
            var oldValue = _value;
            _value = incomingValue;

            AddIndexes();

            if (Table.AddedToDatabase)
            {
                // A view opened here is closed in the finally block; a view that was already open
                // is left open.
                var wasTableViewEmpty = Table.View == null;
                try
                {
                    if (wasTableViewEmpty)
                    {
                        Table.OpenView();
                    }

                    // A record is built from the whole row, assigned through the view, then closed
                    // before the database is marked as modified.
                    var newRecord = _database.CreateRecord(Row);
                    Table.View.Assign(newRecord);
                    newRecord.Close();
                    _database.DatabaseModified();

                    // If no event manager is registered, no event is sent.
                    var appEventManager = DependencyManager.Find<ApplicationEventManager>();
                    appEventManager?.PublishEvent(new RowModifiedEvent(this, oldValue));
                }
                finally
                {
                    if (wasTableViewEmpty)
                    {
                        _table.CloseView();
                    }
                }
            }
        }

        private void AddIndexes()
        {
            // Runs once for each foreign key that contains this column, so the row may be indexed
            // several times; with no such key, nothing happens.
            foreach (var fk in Row.Table.ForeignKeys.Select(x => x).Where(x => x.ForeignKeyPairs.Select(y => y.Column).Contains(Column)))
            {
                Table.RowsInternal.AddIndexes(_row);
            }
        }

        private void RemoveIndexes()
        {
            foreach (var fk in Row.Table.ForeignKeys.Select(x => x).Where(x => x.ForeignKeyPairs.Select(y => y.Column).Contains(Column)))
            {
                Table.RowsInternal.RemoveIndexes(_row);
            }
        }

        /// <summary>
        /// Only short and int columns are converted; values for any other type pass through
        /// unchanged.
        /// </summary>
        private object ConvertValue(object value)
        {
            if (Column.DataType == typeof(short))
            {
                return ObjToShortConverter.Convert(value);
            }

            if (Column.DataType == typeof(int))
            {
                return ObjToIntConverter.Convert(value);
            }

            return value;
        }
    }
}
