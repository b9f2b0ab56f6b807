/*
 * Loads the predefined reference list from an embedded XML resource and indexes it two ways. One
 * index is keyed by the referring table and one by the referenced table, so both directions of a
 * link can be found without scanning. Both indexes are filled once in the constructor and never
 * change afterwards.
 */
using SelraTix.Commons;
using SelraTix.Commons.Config;
using SelraTix.Database.Resources;
using System.Collections.Generic;

namespace SelraTix.Database.Config
{
    public class PredefinedReferenceConfig : XmlStoredConfig<PredefinedReferences>
    {
        public static readonly PredefinedReferenceConfig Default = new PredefinedReferenceConfig();
        /// <summary>
        /// Multi-valued map: one table name can own several references.
        /// </summary>
        private readonly MultiMap<string, PredefinedReference> _indexesByTable =
            new MultiMap<string, PredefinedReference>();

        private readonly MultiMap<string, PredefinedReference> _indexesByReferencedTable =
            new MultiMap<string, PredefinedReference>();

        public PredefinedReferenceConfig() : base(Resources.Resources.PredefinedReferences)
        {
            // Each reference goes into both indexes, so a link from Table to ReferencedTable is
            // found from either end.
            Config.References.ForEach(reference => { _indexesByTable.Put(reference.Table, reference); });
            Config.References.ForEach(reference =>
                { _indexesByReferencedTable.Put(reference.ReferencedTable, reference); }
            );
        }

        public IEnumerable<PredefinedReference> GetReferencesForTable(string tableName)
        {
            // What a table with no references yields depends on MultiMap's indexer.
            return _indexesByTable[tableName];
        }

        public IEnumerable<PredefinedReference> GetReferencesForReferencedTable(string tableName)
        {
            return _indexesByReferencedTable[tableName];
        }
    }
}
