/*
 * Finds the rows that the selected row points to through its table's declared foreign keys. The
 * keys are grouped by the table they reference. For each key, the first row in that table whose
 * related columns all equal the selected row's column values is found. Each hit becomes an ArrowUp
 * reference with a dotted key and a readable REFERENCES description.
 */
using System.Collections.Generic;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.TableReferences
{
    internal class OwnedByForeignKeyReferenceBuilder : IMsiTableReferenceBuilder
    {
        #region IMsiTableReferenceBuilder methods

        /// <summary>
        /// Build the list of reference items of the given row
        /// </summary>
        /// <param name="selectedRow">Data row of a selected table</param>
        /// <returns>List of reference items</returns>
        public IEnumerable<TrackedReference> Build(MsiDataRow selectedRow)
        {
            var result = new List<TrackedReference>();
            var table = selectedRow.Table;
            // Grouping only changes the order in which keys are visited; every foreign key is
            // still checked.
            var constraintCollectionByReferencedTable = GroupForeignConstraintsByTableName(table.ForeignKeys);
            foreach (var referencedTable in constraintCollectionByReferencedTable.Keys)
            {
                foreach (var foreignKey in constraintCollectionByReferencedTable[referencedTable])
                {
                    // At most one referenced row per foreign key is reported, even if several rows
                    // match.
                    var referencedRow = FindReferencedRow(referencedTable, selectedRow, foreignKey);
                    if (referencedRow != null)
                    {
                        result.Add(CreateReference(foreignKey, referencedRow));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// In Order to display referenced values more easily, the foreign key constraints 
        /// are grouped by the referenced tables
        /// </summary>
        /// <param name="constraintCollection">Collection of foreign key constraints</param>
        /// <returns>Multi Value Map of grouped by the reference tables</returns>
        private MultiMap<MsiDataTable, MsiForeignKey> GroupForeignConstraintsByTableName(
            IList<MsiForeignKey> constraintCollection)
        {
            var result = new MultiMap<MsiDataTable, MsiForeignKey>();
            foreach (var fk in constraintCollection)
            {
                result.Put(fk.RelatedTable, fk);
            }

            return result;
        }

        /// <summary>
        /// Scans the referenced table in row order and returns the first row where every pair
        /// matches. A null value in the related column never matches. A key with zero pairs gives
        /// matchCount 0 == 0, so the first row is returned if the table has rows. Returns null when
        /// no row matches.
        /// </summary>
        private MsiDataRow FindReferencedRow(MsiDataTable pkTable, MsiDataRow currentRow, MsiForeignKey fk)
        {
            foreach (var pkRow in pkTable.Rows)
            {
                var matchCount = 0;
                foreach (var pair in fk.ForeignKeyPairs)
                {
                    var pkColumn = pair.RelatedColumn;
                    var fkColumn = pair.Column;
                    // Equals compares the boxed values, so values must have equal runtime types as
                    // well as equal content to match.
                    if (pkRow[pkColumn.ColumnName].Value != null &&
                        pkRow[pkColumn.ColumnName].Value.Equals(currentRow[fkColumn.ColumnName].Value))
                    {
                        matchCount++;
                    }
                }

                if (matchCount == fk.ForeignKeyPairs.Count)
                {
                    return pkRow;
                }
            }

            return null;
        }

        private TrackedReference CreateReference(MsiForeignKey fk, MsiDataRow referencedRow)
        {
            return new TrackedReference
            {
                Type = "ArrowUp",
                TableName = fk.RelatedTable.TableName,
                Key = CreateKey(referencedRow, fk),
                Reference = CreateDescription(fk),
                ReferencedRow = referencedRow,
                DisplayPriority = int.MinValue,
                ForeignKeyReference = fk
            };
        }

        /// <summary>
        /// Joins the referenced row's related-column values with ".", and null values become empty.
        /// For example, values "A", null and "C" give "A..C", and a single pair gives no separator.
        /// </summary>
        private string CreateKey(MsiDataRow row, MsiForeignKey fk)
        {
            var result = string.Empty;
            var pairIndex = 0;
            foreach (var pair in fk.ForeignKeyPairs)
            {
                var pkColumn = pair.RelatedColumn;
                var referencedValue = row[pkColumn.ColumnName].Value;

                if (referencedValue != null)
                {
                    result += referencedValue;
                }

                if (fk.ForeignKeyPairs.Count - 1 > pairIndex)
                {
                    result += ".";
                }

                pairIndex++;
            }

            return result;
        }

        /// <summary>
        /// For a two-pair key this gives "T.C1 REFERENCES P.K1 AND T.C2 REFERENCES P.K2", with the
        /// separator only between pairs.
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
                fkDescription += $"{table.TableName}.{fkColumn.ColumnName} REFERENCES {pkTable.TableName}.{pkColumn.ColumnName}";
                if (fk.ForeignKeyPairs.Count - 1 > pairIndex)
                {
                    fkDescription += " AND ";
                }

                pairIndex++;
            }

            return fkDescription;
        }

        #endregion
    }
}
