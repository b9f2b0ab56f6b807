using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Database.Exceptions;

namespace SelraTix.Database
{
    /// <summary>
    /// One row of an MsiDataTable. Its cells are made on first access, one per column of the
    /// table, so columns added to a table that is not in the database yet get cells too.
    /// </summary>
    public class MsiDataRow
    {
        private readonly MsiDataTable _table;
        private readonly Dictionary<MsiDataColumn, MsiDataObject> _cells = new Dictionary<MsiDataColumn, MsiDataObject>();

        internal MsiDataRow(MsiDataTable table)
        {
            _table = table;
        }

        public MsiDataTable Table => _table;

        /// <summary>
        /// Built from the current values of the key columns on every call.
        /// </summary>
        public MsiDataRowPrimaryKey PrimaryKey =>
            new MsiDataRowPrimaryKey(_table.GetPrimaryKeyColumns().Select(x => this[x.ColumnName].ValueAsString()));

        /// <summary>
        /// True only when the table holds this very instance under its key.
        /// </summary>
        public bool AddedToTable => _table.RowsInternal.Contains(this);

        public MsiDataObject this[string columnName]
        {
            get
            {
                MsiDataColumn column = _table.GetColumn(columnName);

                if (column == null)
                {
                    throw new NoSuchColumnException("Table " + _table.TableName + " has no column " + columnName + ".");
                }

                return GetCell(column);
            }
        }

        /// <summary>
        /// Zero-based position of the column in the table.
        /// </summary>
        public MsiDataObject this[int columnIndex] => GetCell(_table.Columns[columnIndex]);

        private MsiDataObject GetCell(MsiDataColumn column)
        {
            if (!_cells.TryGetValue(column, out MsiDataObject cell))
            {
                cell = column.DataType == typeof(Stream) ? new MsiStreamDataObject(column, this) : new MsiDataObject(column, this);
                _cells[column] = cell;
            }

            return cell;
        }
    }
}
