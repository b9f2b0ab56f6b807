using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelraTix.Database
{
    /// <summary>
    /// The rows of a table in load order, looked up by primary key, plus the foreign key index that
    /// FindRowsQuery searches: one entry per foreign key of the table and row, built by
    /// MsiDataRowIndexBuilder.
    /// </summary>
    internal class MsiDataRowList
    {
        private readonly MsiDataTable _table;
        private readonly List<MsiDataRow> _rows = new List<MsiDataRow>();
        private readonly ReadOnlyCollection<MsiDataRow> _readOnlyRows;
        private readonly Dictionary<MsiDataRowPrimaryKey, MsiDataRow> _rowsByKey = new Dictionary<MsiDataRowPrimaryKey, MsiDataRow>();
        private readonly Dictionary<MsiDataRowIndex, List<MsiDataRow>> _indexes = new Dictionary<MsiDataRowIndex, List<MsiDataRow>>();

        internal MsiDataRowList(MsiDataTable table)
        {
            _table = table;
            _readOnlyRows = _rows.AsReadOnly();
        }

        internal MsiDataTable Table => _table;

        internal IReadOnlyList<MsiDataRow> Values => _readOnlyRows;

        internal int Count => _rows.Count;

        /// <summary>
        /// null when no row has the key.
        /// </summary>
        internal MsiDataRow this[MsiDataRowPrimaryKey primaryKey] =>
            primaryKey != null && _rowsByKey.TryGetValue(primaryKey, out MsiDataRow row) ? row : null;

        internal bool Contains(MsiDataRow row)
        {
            return ReferenceEquals(this[row.PrimaryKey], row);
        }

        internal void Add(MsiDataRow row)
        {
            _rows.Add(row);
            _rowsByKey[row.PrimaryKey] = row;
            AddIndexes(row);
        }

        internal void Remove(MsiDataRow row)
        {
            if (_rows.Remove(row))
            {
                var primaryKey = row.PrimaryKey;

                if (ReferenceEquals(this[primaryKey], row))
                {
                    _rowsByKey.Remove(primaryKey);
                }

                RemoveIndexes(row);
            }
        }

        internal void AddIndexes(MsiDataRow row)
        {
            foreach (MsiForeignKey foreignKey in _table.ForeignKeys)
            {
                var index = new MsiDataRowIndexBuilder(foreignKey, row).Build();

                if (!_indexes.TryGetValue(index, out List<MsiDataRow> rows))
                {
                    rows = new List<MsiDataRow>();
                    _indexes[index] = rows;
                }

                if (!rows.Contains(row))
                {
                    rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Must run while the row still holds the values it was indexed with.
        /// </summary>
        internal void RemoveIndexes(MsiDataRow row)
        {
            foreach (MsiForeignKey foreignKey in _table.ForeignKeys)
            {
                var index = new MsiDataRowIndexBuilder(foreignKey, row).Build();

                if (_indexes.TryGetValue(index, out List<MsiDataRow> rows))
                {
                    rows.Remove(row);
                }
            }
        }

        internal ICollection<MsiDataRow> FindRowsByIndex(MsiDataRowIndex index)
        {
            return _indexes.TryGetValue(index, out List<MsiDataRow> rows) ? rows.ToList() : new List<MsiDataRow>();
        }

        internal void RebuildIndexes()
        {
            _indexes.Clear();
            _rows.ForEach(AddIndexes);
        }

        /// <summary>
        /// Keys the rows again after the set of primary key columns changed.
        /// </summary>
        internal void RebuildPrimaryKeys()
        {
            _rowsByKey.Clear();
            _rows.ForEach(row => _rowsByKey[row.PrimaryKey] = row);
        }
    }
}
