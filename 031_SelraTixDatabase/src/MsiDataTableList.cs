using System.Collections.Generic;

namespace SelraTix.Database
{
    /// <summary>
    /// The tables of a database; the name indexer gives null for an unknown table.
    /// </summary>
    internal class MsiDataTableList : List<MsiDataTable>
    {
        public MsiDataTable this[string tableName] => Find(x => x.TableName == tableName);
    }
}
