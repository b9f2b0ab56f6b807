/*
 * Mirrors OwnedByCustomReferenceBuilder in the other direction: the selected row's table is the
 * referenced side of a predefined reference. Matching rows in the referencing table become
 * ArrowDown references. A reference is used only when both tables and every named column exist,
 * and the optional predicate must accept the pair.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Database;
using SelraTix.Database.Config;

namespace SelraTix.TableReferences
{
    internal class OwnsCustomReferenceBuilder : IMsiTableReferenceBuilder
    {
        #region Methods
        
        public IEnumerable<TrackedReference> Build(MsiDataRow selectedRow)
        {
            var result = new List<TrackedReference>();
            // Returns configured references whose referenced table is the selected row's table.
            var references = PredefinedReferenceConfig.Default.GetReferencesForReferencedTable(selectedRow.Table.TableName);
            foreach (var reference in references)
            {
                var table = MsiDatabaseManager.GetDatabase()?.FindTable(reference.Table);
                var referencedTable = MsiDatabaseManager.GetDatabase()?.FindTable(reference.ReferencedTable);
                var referenceColumnValiation = reference.Column.Split('|').All(columnName => table?.GetColumn(columnName) != null);
                var referenceReferenceColumnValiation = reference.ReferencedColumn.Split('|').All(columnName => referencedTable?.GetColumn(columnName) != null);
                if (table != null && referencedTable != null && referenceColumnValiation && referenceReferenceColumnValiation)
                {
                    // The argument roles are swapped compared with the owned-by builder: the
                    // selected row's referenced columns are matched against the referencing
                    // table's columns.
                    var matchedRows = reference.Matcher.Match(selectedRow, reference.ReferencedColumn, table, reference.Column);
                    foreach (var row in matchedRows)
                    {
                        // The first argument is still the referenced-table row, which here is the
                        // selected row; a missing predicate accepts the row.
                        if (reference.Predicate?.Test(selectedRow, row) ?? true)
                        {
                            result.Add(CreateReference(reference, row));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Create reference based on a given table and the selected row
        /// </summary>
        /// <param name="cr">Predefined reference</param>
        /// <param name="referencedRow">Related data row</param>
        /// <returns>A reference to related data row</returns>
        private TrackedReference CreateReference(PredefinedReference cr, MsiDataRow referencedRow)
        {
            var result = new TrackedReference();
            result.Type = "ArrowDown";
            result.TableName = cr.Table;
            // Key is the matched row's primary key as text rather than the configured column
            // values.
            result.Key = referencedRow.PrimaryKey.ToString();
            result.Reference = $"{cr.ReferencedTable}.{cr.ReferencedColumn} REFERENCED IN {cr.Table}.{cr.Column}";
            result.ReferencedRow = referencedRow;
            result.DisplayPriority = int.MaxValue;
            // IgnoreCascade is copied from the configuration only by this builder.
            result.IgnoreCascade = cr.IgnoreCascade;
            result.PredefinedReference = cr;
            return result;
        }

        #endregion
    }
}
