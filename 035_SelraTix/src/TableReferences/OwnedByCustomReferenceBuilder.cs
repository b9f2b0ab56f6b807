/*
 * Finds rows that the selected row points to through the predefined reference configuration, where
 * the selected row's table is the referencing side. For each configured reference whose tables and
 * columns all exist, the reference's matcher finds candidate rows, and an optional predicate
 * filters them. Each surviving row becomes an ArrowUp reference.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Database;
using SelraTix.Database.Config;

namespace SelraTix.TableReferences
{
    internal class OwnedByCustomReferenceBuilder : IMsiTableReferenceBuilder
    {
        public IEnumerable<TrackedReference> Build(MsiDataRow selectedRow)
        {
            var result = new List<TrackedReference>();
            // Returns configured references in which the selected row's table is the referencing
            // table.
            var references = PredefinedReferenceConfig.Default.GetReferencesForTable(selectedRow.Table.TableName);
            foreach (var reference in references)
            {
                var table = MsiDatabaseManager.GetDatabase()?.FindTable(reference.Table);
                var referencedTable = MsiDatabaseManager.GetDatabase().FindTable(reference.ReferencedTable);
                // Column specs may name several columns separated by "|"; every named column must
                // exist, or the reference is skipped.
                var referenceColumnValiation = reference.Column.Split('|').All(columnName => table?.GetColumn(columnName) != null);
                var referenceReferenceColumnValiation = reference.ReferencedColumn.Split('|').All(columnName => referencedTable?.GetColumn(columnName) != null);
                if (table != null && referencedTable != null && referenceColumnValiation && referenceReferenceColumnValiation)
                {
                    // Matches the selected row's values in reference.Column against
                    // reference.ReferencedColumn of the referenced table.
                    var matchedRows = reference.Matcher.Match(selectedRow, reference.Column, referencedTable, reference.ReferencedColumn);
                    foreach (var row in matchedRows)
                    {
                        // With no predicate, every matched row is accepted. The first argument is
                        // the row from the referenced table, the same order used in
                        // OwnsCustomReferenceBuilder.
                        if (reference.Predicate?.Test(row, selectedRow) ?? true)
                        {
                            result.Add(CreateReference(reference, row));
                        }
                    }
                }
            }

            return result;
        }

        private TrackedReference CreateReference(PredefinedReference cr, MsiDataRow referencedRow)
        {
            var result = new TrackedReference();
            result.Type = "ArrowUp";
            result.TableName = cr.ReferencedTable;
            result.Key = CreateKey(referencedRow, cr.ReferencedColumn);
            result.Reference = $"{cr.Table}.{cr.Column} REFERENCES {cr.ReferencedTable}.{cr.ReferencedColumn}";
            result.ReferencedRow = referencedRow;
            // int.MinValue sorts these before owns references.
            result.DisplayPriority = int.MinValue;
            result.PredefinedReference = cr;
            return result;
        }
        
        /// <summary>
        /// Joins the referenced row's values in spec order with "|", so the spec
        /// "Component_|Directory_" might give "MyComp|INSTALLDIR".
        /// </summary>
        private string CreateKey(MsiDataRow referencedRow, string referencedColumn)
        {
            var fragmentCollection = referencedColumn.Split('|')
                .Select(columnName => referencedRow[columnName])
                .Select(dataObject => dataObject.ValueAsString());
            return string.Join("|", fragmentCollection);
        }
    }
}
