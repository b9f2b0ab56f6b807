/*
 * Loads the predefined table definitions from an embedded XML resource and indexes them by table
 * name once, in the constructor. Lookups and the name list then read only that index.
 */
using System.Collections.Generic;
using SelraTix.Commons;
using SelraTix.Commons.Config;

namespace SelraTix.Database.Config
{
    public class PredefinedTableConfig : XmlStoredConfig<PredefinedTableRoot>
    {
        /// <summary>
        /// What a missing or repeated table name does is decided by SafeKeyAccessDictionary.
        /// </summary>
        private readonly IDictionary<string, PredefinedTable> _indexes = new SafeKeyAccessDictionary<string, PredefinedTable>();

        public static readonly PredefinedTableConfig Default = new PredefinedTableConfig();

        public PredefinedTableConfig() : base(Resources.Resources.PredefinedTables)
        {
            Config.Tables.ForEach(table => { _indexes.Add(table.TableName, table); });
        }

        public PredefinedTable GetPredefinedTable(string tableName)
        {
            return _indexes[tableName];
        }


        public IEnumerable<string> GetPredefinedTableNames()
        {
            // Names come back in the index's own key order.
            return _indexes.Keys;
        }
    }
}
