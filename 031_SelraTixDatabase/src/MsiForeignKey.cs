using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Database
{
    /// <summary>
    /// A link from columns of one table (Table) to the primary key columns of another
    /// (RelatedTable), pair by pair in key column order.
    /// </summary>
    public class MsiForeignKey
    {
        private readonly IList<MsiForeignKeyPair> _foreignKeyPairs;

        public MsiForeignKey(IList<MsiDataColumn> primaryKeyColumns, IList<MsiDataColumn> foreignKeyColumns)
        {
            _foreignKeyPairs = primaryKeyColumns
                .Zip(foreignKeyColumns, (primaryKeyColumn, foreignKeyColumn) => new MsiForeignKeyPair(foreignKeyColumn, primaryKeyColumn))
                .ToList()
                .AsReadOnly();
        }

        /// <summary>
        /// The table that holds the foreign key columns.
        /// </summary>
        public MsiDataTable Table => _foreignKeyPairs.FirstOrDefault()?.Column.Table;

        /// <summary>
        /// The table whose primary key is referenced.
        /// </summary>
        public MsiDataTable RelatedTable => _foreignKeyPairs.FirstOrDefault()?.RelatedColumn.Table;

        public IList<MsiForeignKeyPair> ForeignKeyPairs => _foreignKeyPairs;
    }
}
