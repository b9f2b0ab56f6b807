/*
 * Immutable record of one cell edit: the table, the column and the new value, plus both the old
 * and the new primary key of the edited row.
 */
using SelraTix.Database;

namespace SelraTix.Events
{
    public class CellModifiedInfo
    {
        public CellModifiedInfo(string tableName, MsiDataRowPrimaryKey newPrimaryKey, MsiDataRowPrimaryKey oldPrimaryKey, string columnName, object newValue)
        {
            TableName = tableName;
            NewPrimaryKey = newPrimaryKey;
            OldPrimaryKey = oldPrimaryKey;
            ColumnName = columnName;
            NewValue = newValue;
        }

        public string TableName { get; }

        public MsiDataRowPrimaryKey NewPrimaryKey { get; }
        public MsiDataRowPrimaryKey OldPrimaryKey { get; }
        public string ColumnName { get; }

        public object NewValue { get; }
    }
}
