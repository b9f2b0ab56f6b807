/*
 * Finds rows in other tables whose foreign keys point at the selected row. It scans every table in
 * the current database for foreign keys that relate to the selected row's table. For each such
 * key, it queries the referencing table for rows whose foreign-key columns equal the selected
 * row's related column values. Each row found becomes an ArrowDown reference keyed by that row's
 * own primary key.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.TableReferences
{
    internal class OwnsForeignKeyReferenceBuilder : IMsiTableReferenceBuilder
    {
        public IEnumerable<TrackedReference> Build(MsiDataRow selectedRow)
        {
            var result = new List<TrackedReference>();
            // Keeps only tables with at least one foreign key whose related table is the selected
            // row's table.
            var referencedTablesQueue = MsiDatabaseManager.GetDatabase()?.Tables.ToList()
                .Where(x => x.ForeignKeys.Select(y => y.RelatedTable).Contains(selectedRow.Table)).ToList();
            if (referencedTablesQueue.IsNotEmpty())
            {
                foreach (var referencedTable in referencedTablesQueue)
                {
                    // A table may hold several foreign keys to the same table, and each is queried
                    // separately, so one row can appear more than once.
                    foreach (var fk in referencedTable.ForeignKeys.Where(x => x.RelatedTable.Equals(selectedRow.Table)))
                    {
                        var query = referencedTable.FindRows();
                        foreach (var pair in fk.ForeignKeyPairs)
                        {
                            // Each pair adds a condition: the referencing column must equal the
                            // selected row's value in the related column.
                            query.Where(pair.Column.ColumnName, selectedRow[pair.RelatedColumn.ColumnName].Value);
                        }

                        var referencedRows = query.OnlyIndexedSearch().GetResultList();
                        foreach (var referencedRow in referencedRows)
                        {
                            result.Add(ConstructReferenceForOwnedRelatonship(fk, referencedRow, selectedRow));
                        }
                    }
                }
            }

            return result;
        }

        private TrackedReference ConstructReferenceForOwnedRelatonship(MsiForeignKey fk, MsiDataRow referencedRow, MsiDataRow ownerRow)
        {
            return new TrackedReference
            {
                Type = "ArrowDown",
                TableName = fk.Table.TableName,
                Key = CreateKey(referencedRow, fk.Table),
                Reference = CreateDescription(fk),
                ReferencedRow = referencedRow,
                DisplayPriority = int.MaxValue,
                ForeignKeyReference = fk
            };
        }
        
        /// <summary>
        /// Uses the referencing table's primary-key columns in column order and joins them with
        /// ".". Null values become empty, so the values "F1" and null give "F1.".
        /// </summary>
        private string CreateKey(MsiDataRow referencedRow, MsiDataTable table)
        {
            var result = string.Empty;
            var primaryKeys = table.Columns.Where(x => x.IsPrimaryKey).ToList();
            for (var i = 0; i < primaryKeys.Count; i++)
            {
                var primaryKey = primaryKeys[i];
                var referencedValue = referencedRow[primaryKey.ColumnName].Value;

                if (referencedValue != null)
                {
                    result += referencedValue;
                }

                if (primaryKeys.Count - 1 > i)
                {
                    result += ".";
                }
            }

            return result;
        }
        
        /// <summary>
        /// Written from the referenced side, for example "P.K1 REFERENCED IN T.C1 AND P.K2
        /// REFERENCED IN T.C2".
        /// </summary>
        private string CreateDescription(MsiForeignKey fk)
        {
            var fkDescription = string.Empty;
            var pkTable = fk.RelatedTable;
            var table = fk.Table;
            var pairIndex = 0;

            foreach (var pair in fk.ForeignKeyPairs)
            {
                var pkColumn = pair.RelatedColumn;
                var fkColumn = pair.Column;
                fkDescription += $"{pkTable.TableName}.{pkColumn.ColumnName} REFERENCED IN {table.TableName}.{fkColumn.ColumnName}";
                if (fk.ForeignKeyPairs.Count - 1 > pairIndex)
                {
                    fkDescription += " AND ";
                }

                pairIndex++;
            }

            return fkDescription;
        }
    }
}
